using System.IO;

namespace CM2Util
{
    // Writes the progress texts to a TextWriter
    public class Messenger
    {
        private readonly TextWriter _writer;

        public Messenger(TextWriter writer) { _writer = writer; }

        public void Update(string text) { _writer.Write(text); }
    }
}
