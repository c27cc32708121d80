/*
 * log4net pattern converter that writes the path of the special folder named by its option,
 * matched case-insensitively; an unknown name throws from Enum.Parse.
 */
namespace SidexisSlidaConfiguration {
    using System;
    using System.IO;
    using log4net.Util;

    public class SpecialFolderPatternConverter : PatternConverter
    {
        protected override void Convert(TextWriter writer, object state) {
            Environment.SpecialFolder sf = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), Option, true);
            writer.Write(Environment.GetFolderPath(sf));
        }
    }
}
