// Replacement for the host library PWUtil5 (it can't be had): texts from an add-in's language files.
using System;
using System.Collections.Generic;
using System.IO;
using PWID.Interfaces;

namespace PWUtil5
{
    /// <summary>
    /// Reads an add-in's texts from its language file for the selected LCID: a plain text file
    /// NAME_LCID.lng in the host's language folder, with [Section] lines and Key=Text lines.
    /// </summary>
    public class clsLanguage
    {
        #region Internal Vars
        private readonly IQuaneVelSystemInformation m_SystemInformation;
        private readonly string m_FileName;
        private int m_SelectedLCID;
        private Dictionary<string, string> m_Texts = new Dictionary<string, string>();
        #endregion

        #region ctor
        /// <summary>
        /// Opens the language file of the given name for the given LCID.
        /// </summary>
        public clsLanguage(IQuaneVelSystemInformation systemInformation, string fileName, string helpFile,
                           string languageShortName, string languageName, int lcid)
        {
            m_SystemInformation = systemInformation;
            m_FileName = fileName;
            SetLanguageLcid(lcid, true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// LCID of the selected language.
        /// </summary>
        public int SelectedLCID { get { return m_SelectedLCID; } }
        #endregion

        #region Methods
        /// <summary>
        /// Selects a language; its file is read when the LCID changes, or again when reload is true.
        /// An LCID without a file leaves no texts, so the defaults are used.
        /// </summary>
        public void SetLanguageLcid(int lcid, bool reload)
        {
            if (!reload && lcid == m_SelectedLCID)
            {
                return;
            }
            m_SelectedLCID = lcid;
            Dictionary<string, string> texts = new Dictionary<string, string>();
            string path = Path.Combine(m_SystemInformation.LanguagePath, m_FileName + "_" + lcid + ".lng");
            if (File.Exists(path))
            {
                string section = "";
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    string line = rawLine.Trim();
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (equals > 0)
                    {
                        texts[section + "|" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
            m_Texts = texts;
        }

        /// <summary>
        /// The text of the key in the section, or the default text when the file has none.
        /// </summary>
        public string GetString(string section, string key, string defaultText)
        {
            string text;
            return m_Texts.TryGetValue(section + "|" + key, out text) ? text : defaultText;
        }
        #endregion
    }
}
