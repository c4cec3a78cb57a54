/*
 * Holds a login/password pair kept in the Soomla key-value store. Load reads both entries and, if
 * either is missing or empty, replaces the pair with the supplied defaults and saves them at once,
 * so later loads find stored values.
 */
using Soomla;
using System;

public class JcLogin
{
    public const string FakeLoginPostfix = "@fake.nns";

    JcLogin()
    {
    }

    const string PasswordKey = "JcConnectionHelper.Pass";
    const string LoginKey = "JcConnectionHelper.Login";

    public string Login { get; set; }
    public string Password { get; set; }

    public static JcLogin Load(string defaultLogin, string defaultPass)
    {
        JcLogin result = new JcLogin();
        try
        {
            result.Password = Soomla.KeyValueStorage.GetValue(PasswordKey);
            result.Login = Soomla.KeyValueStorage.GetValue(LoginKey);
        }
        catch (Exception) { }

        if (string.IsNullOrEmpty(result.Login) || string.IsNullOrEmpty(result.Password))
        {
            result.Login = defaultLogin;
            result.Password = defaultPass;
            result.Save();
        }

        return result;
    }

    public bool IsTempLogin()
    {
        // The postfix counts as a match anywhere in the login, not only at its end.
        return Login.Contains(FakeLoginPostfix);
    }

    public void Save()
    {
        Soomla.KeyValueStorage.SetValue(PasswordKey, Password);
        Soomla.KeyValueStorage.SetValue(LoginKey, Login);
    }
}
