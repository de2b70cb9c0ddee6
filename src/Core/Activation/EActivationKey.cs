/*
 * Activation results in two groups, Key and Auth, plus NetworkError; IActivationManager reports
 * them through OnActivationKey and OnUserCheck.
 */
using UnityEngine;

namespace Core.Activation
{
    public enum EActivationKey
    {
        KeyCheck,
        KeyNotSaved,
        KeyFailed,
        KeyExpired,
        KeyFull,
        KeyValid,
        
        AuthCheck,
        AuthFailed,
        AuthValid,
        AuthDemo,
        AuthExist,
        NetworkError,
        AuthSuccess,
        AuthSuccessKey,
        None
    }
}
