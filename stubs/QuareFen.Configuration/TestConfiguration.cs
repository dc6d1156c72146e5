// Stand-in for the maker's QuareFen.Configuration test settings (not available here): an optional XML file whose root
// holds one element per key, e.g. <TestConfiguration><GA4DebugView>true</GA4DebugView></TestConfiguration>, read
// again when it changes. A missing file, key or unconvertible value reads as absent.
using System.ComponentModel;
using System.Globalization;
using System.Xml.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Configuration
{
    public interface ITestConfiguration
    {
        /// <summary>The value of the key converted to T; false when the file, the key or a convertible value is absent.</summary>
        bool TryReadValue<T>(string key, out T value);
    }

    public interface IXDocumentProvider
    {
        /// <summary>The current document, or null when there is none.</summary>
        XDocument GetDocument();
    }

    public interface IXDocumentLoader
    {
        /// <summary>The document at the path, or null when it is missing or cannot be read.</summary>
        XDocument Load(string path);
    }

    public class TestConfiguration : ITestConfiguration
    {
        private readonly IXDocumentProvider documentProvider;

        public TestConfiguration(IXDocumentProvider documentProvider)
        {
            this.documentProvider = documentProvider;
        }

        public bool TryReadValue<T>(string key, out T value)
        {
            value = default;

            var root = documentProvider.GetDocument()?.Root;
            var element = root?.Elements().FirstOrDefault(e => e.Name.LocalName == key);
            if (element == null)
            {
                return false;
            }

            try
            {
                value = (T)Convert(element.Value.Trim(), typeof(T));
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException
                || exception is OverflowException || exception is ArgumentException || exception is NotSupportedException)
            {
                value = default;
                return false;
            }
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.Absolute);
            }

            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, ignoreCase: true);
            }

            // TimeSpan, Guid, Version and the like by their type converters; numbers in the invariant culture.
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertFromInvariantString(text);
            }

            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The document of one file, loaded again when the file's time stamp has changed. With a reload interval the
    /// file is looked at no more often than that; without one, on every read.
    /// </summary>
    public class ReloadingXDocumentProvider : IXDocumentProvider
    {
        private readonly object sync = new object();
        private readonly IXDocumentLoader loader;
        private readonly string path;
        private readonly TimeSpan reloadInterval;

        private XDocument document;
        private DateTime? loadedWriteTimeUtc;
        private DateTime nextCheckUtc = DateTime.MinValue;

        public ReloadingXDocumentProvider(IXDocumentLoader loader, string path, TimeSpan? reloadInterval = null)
        {
            this.loader = loader;
            this.path = path;
            this.reloadInterval = reloadInterval ?? TimeSpan.Zero;
        }

        public XDocument GetDocument()
        {
            lock (sync)
            {
                var now = DateTime.UtcNow;
                if (now < nextCheckUtc)
                {
                    return document;
                }

                nextCheckUtc = now + reloadInterval;

                DateTime? writeTimeUtc = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : null;
                if (writeTimeUtc != loadedWriteTimeUtc)
                {
                    document = writeTimeUtc == null ? null : loader.Load(path);
                    loadedWriteTimeUtc = writeTimeUtc;
                }

                return document;
            }
        }
    }

    public class XDocumentLoader : IXDocumentLoader
    {
        private readonly ILogger logger;

        public XDocumentLoader(ILogger logger)
        {
            this.logger = logger;
        }

        public XDocument Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                return XDocument.Load(path);
            }
            catch (Exception exception)
            {
                logger?.LogWarn($"{nameof(XDocumentLoader)}: Could not load \"{path}\".", exception);
                return null;
            }
        }
    }
}
