/*
 * Checks strings against regular expressions for e-mail shape and password rules. Every check
 * returns false for null or empty input before any pattern is built.
 */
using System;
using System.Text.RegularExpressions;

public static class StringExtensions
{
	private const string EmailTestRegexPattern = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";
	private const string EmailCondidateTestRegexPattern = @"(.+)@(.*)\.(.+)";
	/// <summary>
	/// At least six characters, all ASCII letters or digits, with at least one of each: "abc123"
	/// passes, while "abcdef" and "abc12!" fail.
	/// </summary>
	private const string PasswordTestRegexPatern = "^(?=.*[0-9]+.*)(?=.*[a-zA-Z]+.*)[0-9a-zA-Z]{6,}$";

	public static bool IsEmail(this string value)
	{
		return IsMatchByRegexPattern(value, EmailTestRegexPattern);
	}

	public static bool IsEmailCondidate(this string value)
	{
		return IsMatchByRegexPattern(value, EmailCondidateTestRegexPattern);
	}

	public static bool IsNullOrEmpty(this string value)
	{
		return String.IsNullOrEmpty(value);
	}

	public static bool IsPassword(this string value)
	{
		return IsMatchByRegexPattern(value, PasswordTestRegexPatern);
	}

	private static bool IsMatchByRegexPattern(string value, string pattern)
	{
		if (String.IsNullOrEmpty(value))
		{
			return false;
		}

		// A new Regex is constructed on every call.
		Regex regex = new Regex(pattern);
		return regex.IsMatch(value);
	}
}
