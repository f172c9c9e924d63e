// Stand-in for UnityEngine.TextAsset: a text or binary file under Resources (.json, .txt, .bytes, .xml, .csv).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        public string text
        {
            get
            {
                var bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, bom, _bytes.Length - bom);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
