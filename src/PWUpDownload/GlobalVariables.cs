/*
 * Static holders for language, error handler and error behaviour, filled by AddinBase during
 * initialisation.
 */
using PWUtil5;
using PWID.Interfaces;

namespace PWUpDownload
{
    internal sealed class GlobalVariables
    {
        public static clsLanguage MainLanguage;
        public static BusinessObjects.ErrorBehaviourEnum ErrorBehaviour;
        public static IQuaneVelErrorHandler PWErrorHandler;
    }
}
