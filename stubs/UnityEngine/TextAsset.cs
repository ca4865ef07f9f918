// Stand-in for Unity's UnityEngine.TextAsset (engine, not rebuilt): a text resource; the host makes one from a file.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? "";
            name = "";
        }

        public string text { get { return m_Text; } }

        public override string ToString() { return m_Text; }
    }
}
