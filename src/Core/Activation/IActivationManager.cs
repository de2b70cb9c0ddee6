/*
 * Activation contract: coroutines check the internet, the server, the activation key and the app
 * version, and add a key or a new user. They return IEnumerator, so they give no typed result. The
 * events carry connection states, EActivationKey outcomes and an app-version flag. A separate
 * switch turns network checking on or off.
 */
using System;
using System.Collections;
using Core.Activation;
using UnityEngine;

namespace Core.Activation
{
    public interface IActivationManager
    {
        IEnumerator CorCheckConnectionInternet();
        IEnumerator CorCheckConnectionServer();
        IEnumerator CorCheckActivationKey();
        IEnumerator CorAddActivationKey(string activationKey);
        IEnumerator CorAddNewUser(User user);
        IEnumerator CorCheckAppVersion();

        event Action<EConnection> OnCheckConnectionInternet;
        event Action<EConnection> OnCheckConnectionServer;
        event Action<EActivationKey> OnActivationKey;
        event Action<EActivationKey> OnUserCheck;
        event Action<bool> OnAppVersion;

        void SetCheckNetworkEnabled(bool value);
    }
}
