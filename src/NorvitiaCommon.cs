/*
 * Holds shared constants for requests: a numbered list of request kinds, the string key names
 * under which a request's type, data and fields are stored, and four single-character keys.
 */
using UnityEngine;

public class NorvitiaCommon
{
    // Request
    public enum RequestType
    {
        /// <summary>
        /// Members carry explicit values, so each kind keeps its number even if members are added
        /// or reordered.
        /// </summary>
        None = 0,

        GetSave = 1,
        RegisterNewUser = 2,
        SetSave = 3,
        GetSavenumber = 4,

        RetrievePwd = 5,
        LoginWithPwd = 6,

        DeleteAccount = 7,
        ResetProgress = 8,

        CheckDeviceId = 9,

        CheckAccountActive = 10,
        RemoveDevice = 11
    }

    // Key names for request data
    public const string KeyNameReqType 	= "ReqType";    // Type of request
    public const string KeyNameReqData 	= "ReqData";    // Request data

    public const string KeyNameGid = "Gid";
    public const string KeyNameDid2 = "Did2";
    public const string KeyNamePid = "Pid";
    public const string KeyNameAccessKey = "AccessKey";
    public const string KeyNameEmail = "Email";
    public const string KeyNamePwd = "Pwd";
    public const string KeyNameDeviceId = "DeviceID";
    public const string KeyNameSavenumber = "SNumber";

    public const char AccessObjectKey = 'e';
    public const char EmailKey = 'x';
    public const char PwdKey = 'I';
    public const char DeviceIdKey = 'U';
}
