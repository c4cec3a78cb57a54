/// <summary>
/// Account screen modes: change account, tied account or create a new one.
/// </summary>
public enum GSChangeAccountScreenMode
{
	ChangeAccount,
	TiedAccount,
	CreateNewAccount
}
