/*
 * Splits one localized text, key 3174, into four parts through Utility.Delinker. Each property
 * passes the same text and sets a different one of the four flags, in the order before, link, url
 * and after. The text is looked up again on every read.
 */
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
namespace SYBENO.DesignData
{
	public class PrivacyViewModelDD : BaseViewModelDD
	{
		public string TextBefore
		{
			get
			{
				return Utility.Delinker(LanguageManager.Instance[3174, true], true, false, false, false);
			}
		}

		public string TextLink
		{
			get
			{
				return Utility.Delinker(LanguageManager.Instance[3174, true], false, true, false, false);
			}
		}

		public string TextUrl
		{
			get
			{
				return Utility.Delinker(LanguageManager.Instance[3174, true], false, false, true, false);
			}
		}

		public string TextAfter
		{
			get
			{
				return Utility.Delinker(LanguageManager.Instance[3174, true], false, false, false, true);
			}
		}
	}
}
