/// <summary>
/// Player data uploaded to the SDK by SDKManager.SDKVerified (sendInfo)
/// </summary>
public class SendInfo
{
    public string roleId;
    public string roleName;
    public int roleLevel;
    public string realmId;
    public string realmName;
    public string chapter;
    public int combatValue;
    public int pointValue;
}

/// <summary>
/// JSON of the pay callbacks (paySuccess, payFailed, payCancel)
/// </summary>
public class payCallBackInfo
{
    public string msg;
    public string param;
}

/// <summary>
/// JSON of the login, verified and send-info callbacks
/// </summary>
public class loginVerifiedSendInfoCallBackInfo
{
    public string code;
    public string msg;
}

/// <summary>
/// Codes of the SDK callbacks, compared as strings with the callback's code
/// </summary>
public enum callBcakState
{
    CODE_LOGIN_SUCCESS,
    CODE_LOGIN_FAILED,
    CODE_LOGIN_CANCEL,
    CODE_SEND_INFO_SUCCESS,
    CODE_SEND_INFO_FAILED,
    CODE_VERIFIED_SUCCESS_18_TO_MAX,
    CODE_VERIFIED_SUCCESS_16_TO_18,
    CODE_VERIFIED_SUCCESS_0_TO_16,
    CODE_VERIFIED_FAILED_RESUME_GAME,
    CODE_VERIFIED_FAILED_STOP_GAME,
}
