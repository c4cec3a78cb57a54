/*
 * Shows a winner's code and, when the button is pressed, opens a mailto link to the fixed address
 * with a subject and a body containing that code.
 */
using UnityEngine;

public class ChampionshipPersonalPrizeScreen : IScreen
{
    const string email = "prizes@mail.example";

    [SerializeField]
    private UILabel codeTxt;

    [SerializeField]
    private UIButton mailBtn;

    private string code;
    public string subject = "I`m the Winner!";
    public string body = "My code is \"{0}\"";

    private void Awake()
    {
        mailBtn.AddOnClick(onMailClick);
    }

    private void onMailClick()
    {
        SendEmail();
    }

    /// <summary>
    /// Should be called before the mail button is used; otherwise string.Format puts an empty
    /// string where the code goes.
    /// </summary>
    public void SetCode(string code)
    {
        this.code = code;
        codeTxt.text = this.code;
    }

    void SendEmail()
    {
        string bodyComplected = string.Format(body, code);

        string mailto = string.Format("mailto:{0}?subject={1}&body={2}", email, MyEscapeURL(subject), MyEscapeURL(bodyComplected));
        Application.OpenURL(mailto);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
