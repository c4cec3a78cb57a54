public enum GSChangeAccountScreenMode
{
	/// <summary>
	/// ChangeAccount is 0, so an unset mode reads as ChangeAccount.
	/// </summary>
	ChangeAccount,
	TiedAccount,
	CreateNewAccount
}
