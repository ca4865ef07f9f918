// Stand-in for Unity's UnityEngine.TextAsset (engine, not rebuilt): a text resource; the host makes one from a file.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        private readonly string m_Text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
            m_Bytes = new UTF8Encoding(false).GetBytes(m_Text);
            name = "";
        }

        private TextAsset(byte[] bytes, string assetName)
        {
            m_Bytes = bytes;
            string t = new UTF8Encoding(false).GetString(bytes);
            if (t.Length > 0 && t[0] == '\uFEFF') t = t.Substring(1);
            m_Text = t;
            name = assetName;
        }

        /// <summary>Host helper: the asset made from a file, named after it (without extension).</summary>
        public static TextAsset FromFile(string path)
        {
            return new TextAsset(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
        }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return m_Text; }
    }
}
