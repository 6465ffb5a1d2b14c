// Stand-in for MvvmCross 8 (not served here): presentation hints and their key/value body.
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public class MvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Tells the view presenter to change what it shows; the presenter reads the type and the Body.</summary>
    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
            : this(new MvxBundle())
        {
        }

        protected MvxPresentationHint(MvxBundle body)
        {
            Body = body;
        }

        public MvxBundle Body { get; }
    }
}
