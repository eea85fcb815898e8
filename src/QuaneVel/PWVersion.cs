using System.Runtime.CompilerServices;

namespace QuaneVel
{
    /// <summary>
    /// Constants fed into assembly attributes, so they are fixed at build time.
    /// </summary>
    internal static class PWVersion
    {
        public const string CVERSION = "6.1.0.15";

        public const string CCOMPANY = "QuaneVel Consortium e.V."; 

        public const string CPRODUCT = "QuaneVel";

        public const string CCOPYRIGHT = "Copyright © QuaneVel Consortium e.V.";
  	}
}
