/*
 * Signals a settings save either by a free text (Info) or by a page; each constructor sets only
 * one of the two and leaves the other at its default.
 */
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// Settings are being saved; Info tells what, Page which page.
    /// </summary>
    public sealed class MessageSettingsSaving : MvxMessage
    {
        public enum e_Page
        {
            None,
            Configuration
        }

        public string Info { get; private set; }

        public e_Page Page { get; private set; }

        /// <summary>
        /// Page stays at its default, None, so ToString gives "None " followed by the info text.
        /// </summary>
        public MessageSettingsSaving(object sender, string info = null) : base(sender)
        {
            Info = info;
        }

        public MessageSettingsSaving(object sender, e_Page page) : base(sender)
        {
            Page = page;
        }

        public override string ToString()
        {
            return $"{Page} {Info}";
        }
    }
}
