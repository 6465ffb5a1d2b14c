/*
 * Supplies translated text to XAML. ProvideValue looks up the id through the shared
 * LanguageManager, optionally changes the case, turns "||" into line breaks, and wraps the result
 * between prepend and append.
 */
using MITEVEX.Lang.Core;
using System;
using System.Windows.Markup;

namespace MITEVEX.WPF.Resources
{
  public class TranslateExtension : MarkupExtension
  {
    private readonly string id;

    private readonly string append;
    private readonly string prepend;
    /// <summary>
    /// Null leaves the case unchanged; true gives upper case and false gives lower case, both using
    /// the invariant culture.
    /// </summary>
    private readonly bool? uppercase;

    public TranslateExtension() 
    {
      this.id = "Key not found";
    }

    public TranslateExtension(string id)
    {
      // Ids shorter than four characters are zero-padded on the left, so "7" becomes "0007";
      // longer ids stay as they are.
      this.id = id.PadLeft(4, '0');
    }

    public TranslateExtension(string id, string append)
      : this(id)
    {
      this.append = append;
    }

    public TranslateExtension(string id, string append, string prepend)
      : this(id, append)
    {
      this.prepend = prepend;
    }

    public TranslateExtension(string id, string append, string prepend, bool uppercase)
      : this(id, append, prepend)
    {
      this.uppercase = uppercase;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      string translation = 
        (this.uppercase == true ? LanguageManager.Instance.GetTranslation(this.id)?.ToUpperInvariant().Replace("||", Environment.NewLine) : 
        (this.uppercase == false ? LanguageManager.Instance.GetTranslation(this.id)?.ToLowerInvariant().Replace("||", Environment.NewLine) : 
        LanguageManager.Instance.GetTranslation(this.id)));

      // A null prepend or append adds nothing, because string concatenation treats null as empty.
      return this.prepend + translation.Replace("||", Environment.NewLine) + this.append;
    }
  }
}
