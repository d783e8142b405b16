// データベース（アカウントサーバ）への接続
// 送信内容は共通鍵で暗号化し、GameManager.SendFormで送る（結果はOnFormOK/OnFormNG）
public class ConnDB
{
    private TOHORATEGY tohorategy;

    public ConnDB(TOHORATEGY t)
    {
        tohorategy = t;
    }

    // 新しいユーザIDを作り、パスワードと共に登録を要求する
    public void requestNewAcount(string pw)
    {
        // The new ID is stored in sysInfo before the form is sent.
        tohorategy.sysInfo.UserID = tohorategy.getUserUID();
        // ID and password are joined with a comma and encrypted as one string with the shared key.
        tohorategy.SendForm("NEWACOUNT", Encrypt.EncryptString(tohorategy.sysInfo.UserID + "," + pw, tohorategy.COMMON_KEY));
    }

    public void requestLogin(string uid, string pw)
    {
        tohorategy.SendForm("LOGIN", Encrypt.EncryptString(uid + "," + pw, tohorategy.COMMON_KEY));
    }
}
