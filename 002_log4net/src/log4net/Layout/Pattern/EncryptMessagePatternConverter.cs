using log4net.Core;

namespace log4net.Layout.Pattern
{
    /// <summary>
    /// Class EncryptMessagePatternConverter.
    /// </summary>
    public abstract class EncryptMessagePatternConverter:PatternLayoutConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptMessagePatternConverter"/> class.
        /// </summary>
        public EncryptMessagePatternConverter()
        {
        }
    }
}
