// Stand-in for MvvmCross 8 (not served here): the framework's exceptions and Exception.MvxWrap.
using System;
using System.Globalization;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string messageFormat, params object[] args)
            : base(Format(messageFormat, args))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] args)
            : base(Format(messageFormat, args), innerException)
        {
        }

        private static string Format(string messageFormat, object[] args)
            => args == null || args.Length == 0 ? messageFormat : string.Format(CultureInfo.InvariantCulture, messageFormat ?? string.Empty, args);
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string messageFormat, params object[] args)
            : base(messageFormat, args)
        {
        }
    }

    public static class MvxExceptionExtensions
    {
        /// <summary>A new MvxException with the formatted message, holding the exception as its inner one.</summary>
        public static Exception MvxWrap(this Exception exception, string messageFormat, params object[] formatArguments)
            => new MvxException(exception, messageFormat, formatArguments);
    }
}
