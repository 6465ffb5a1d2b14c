using System;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Security.Principal;

internal sealed class ResourceStrings
{

    private delegate string ResourceNameProvider();

    private sealed class KeyHolder
    {

        private static readonly ResourceNameProvider resourceNameProvider = new ResourceNameProvider(ResourceStrings.GetResourceName);
        public static readonly KeyHolder Instance = new KeyHolder();

        private byte[] key;

        private KeyHolder()
        {
            var stream = typeof(KeyHolder).GetTypeInfo().Assembly.GetManifestResourceStream(resourceNameProvider.Invoke());
            if (stream == null)
            {
                return;
            }
            key = new byte[16];
            stream.Read(key, 0, key.Length);
        }

        public string Decode(string text, int seed)
        {
            char[] chars = text.ToCharArray();

            for (int index = chars.Length - 1; index >= 0; index--)
            {
                chars[index] = (char)(chars[index] ^ (key[seed & 15] | seed));
            }
            return new string(chars);
        }
    }
    public static string Decode(string text, int seed)
    {
        return KeyHolder.Instance.Decode(text, seed);
    }
    public static string GetResourceName()
    {
        char[] chars = "\0=0,".ToCharArray();
        for (int index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char)(chars[index] ^ 89);
        }
        return new string(chars);
    }
}
internal class ResourceResolver
{
    private delegate string NameDecoder(int seed);
    private static Assembly resolvedAssembly;
    private static object syncRoot = new object();
    private static int initialized;
    private static string[] resourceNames;
    private static NameDecoder nameDecoder = new NameDecoder(DecodeName);

    public static void Initialize()
    {
        if (initialized == 0 ? false : true)
        {
            return;
        }
        try
        {
            Monitor.Enter(syncRoot);
            if (initialized == 0 ? false : true)
            {
                return;
            }
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
            initialized = 1;
        }

        finally
        {
            Monitor.Exit(syncRoot);
        }
    }

    public static string DecodeName(int seed)
    {
        char[] chars = "".ToCharArray();
        for (int index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char)(chars[index] ^ 85 ^ seed);
        }
        return new string(chars);
    }

    public static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
    {
        return Resolve(args.Name);
    }

    private static Assembly Resolve(string name)
    {
        Stream stream;
        if (resourceNames == null)
        {
            Monitor.Enter(syncRoot);
            try
            {
                if (resourceNames == null)
                {
                    stream = typeof(ResourceResolver).Assembly.GetManifestResourceStream(nameDecoder.Invoke(134));
                    if (stream != null)
                    {
                        resolvedAssembly = LoadAssembly(stream);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }
        if (resourceNames == null)
        {
            return null;
        }
        string[] names = resourceNames;
        string candidate;
        for (int index = 0; index < names.Length; ++index)
        {
            candidate = names[index];
            if (string.Equals(name, candidate, StringComparison.OrdinalIgnoreCase))
            {
                return resolvedAssembly;
            }
        }
        return null;
    }

    private static Assembly LoadAssembly(Stream source)
    {
        BinaryReader reader = new BinaryReader(o.a(source));
        int count = reader.ReadInt32() ^ 2094787082;
        string[] names = new string[count];
        string encoded;
        char[] decoded;
        for (int nameIndex = 0; nameIndex < count; ++nameIndex)
        {
            encoded = reader.ReadString();
            decoded = new char[encoded.Length];
            for (int charIndex = 0; charIndex < decoded.Length; ++charIndex)
            {
                decoded[charIndex] = (char)(encoded[charIndex] ^ 3626);
            }
            names[nameIndex] = new string(decoded);
        }
        resourceNames = names;
        int length = reader.ReadInt32() ^ 106435925;
        byte[] data = new byte[length];
        reader.Read(data, 0, length);
        return Assembly.Load(data);
    }
}
