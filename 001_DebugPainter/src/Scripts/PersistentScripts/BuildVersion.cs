using UnityEngine;

namespace Velverix.Utilities
{
    public class BuildVersion : ScriptableObject
    {
        // expose asset name, so we don't need to hardcode in multiple places
        public static readonly string AssetName = "BuildVersion";

        public int m_major = 0;
        public int m_minor = 0;
        public int m_build;
        public int m_revision;

        private void OnEnable()
        {
            // don't allow this asset to be edited
            hideFlags = HideFlags.NotEditable;
        }

        public int Major
        {
            get { return m_major; }
            set { m_major = value; }
        }

        public int Minor
        {
            get { return m_minor; }
            set { m_minor = value; }
        }

        public int Build
        {
            get { return m_build; }
            set { m_build = value; }
        }

        public int Revision
        {
            get { return m_revision; }
            set { m_revision = value; }
        }

        public string GetVersionNumber()
        {
            return m_major.ToString() + "." + m_minor.ToString() + "." + m_build.ToString("00") + "." + m_revision.ToString("000");
        }

        public void IncrementVersionNumber()
        {
            m_revision++;
            if (m_revision >= 999)
            {
                m_revision = 0;
                m_build++;
            }
            if (m_build >= 99)
            {
                m_build = 0;
                m_minor++;
            }
            if (m_minor >= 9)
            {
                m_minor = 0;
                m_major++;
            }
        }

        public void ParseVersion(string version)
        {
            // A null version throws here, outside the try blocks.
            string[] parts = version.Split('.');
            // Missing parts keep the defaults, so "2.5" gives 2.5.01.001. A part that isn't a
            // whole number throws inside ToInt32, the exception is swallowed, and that part keeps
            // its default.
            SetDefault();
            if (parts.Length >= 1)
            {
                try
                {
                    m_major = System.Convert.ToInt32(parts[0]);
                }
                catch
                { }
            }
            if (parts.Length >= 2)
            {
                try
                {
                    m_minor = System.Convert.ToInt32(parts[1]);
                }
                catch
                { }
            }
            if (parts.Length >= 3)
            {
                try
                {
                    m_build = System.Convert.ToInt32(parts[2]);
                }
                catch
                { }
            }
            if (parts.Length >= 4)
            {
                try
                {
                    m_revision = System.Convert.ToInt32(parts[3]);
                }
                catch
                { }
            }
        }

        public void SetDefault()
        {
            m_major = 0;
            m_minor = 0;
            m_build = 1;
            m_revision = 1;
        }
    }
}
