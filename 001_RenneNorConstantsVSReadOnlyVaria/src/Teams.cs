/*
 * Two team classes each pair a const year, fixed at build time, with a static readonly date set
 * once at runtime.
 */
using System;

namespace RenneNor.ConstantsVSReadOnlyVariables.Teams 
{
    public class Senators
    {
        public const int FirstYear = 1883;
        /// <summary>
        /// A DateTime cannot be const, so static readonly assigns it once when the type
        /// initializes.
        /// </summary>
        public static readonly DateTime FirstGame = new DateTime(1917, 12, 17);
    }

    public class Canadiens
    {
        public const int FirstYear = 1909;
        public static readonly DateTime FirstGame = new DateTime(1917, 12, 17);
    }
}
