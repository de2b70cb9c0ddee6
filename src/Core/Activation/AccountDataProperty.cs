/*
 * Names account data fields: user, company, key, device, accUserName, accCompanyName, app id, PC
 * name, CPU, GPU and RAM.
 */
using UnityEngine;

namespace Core.Activation
{
    public enum AccountDataProperty
    {
        userName,
        companyName,
        key,
        deviceName,
        accUserName,
        accCompanyName,
        appId,
        pcName,
        cpu,
        gpu,
        ram
    }
}
