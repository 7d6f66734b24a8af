using System;
using System.IO;
using System.Text;
using Yofication;

namespace YoficationExample
{
    /// <summary>
    /// Reads a dictionary file and a text file and prints the text with its ё restored.
    /// Usage: YoficationExample.exe dictionary.txt text.txt
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            Yoficator yoficator = new Yoficator();
            yoficator.init(File.ReadAllText(args[0]), File.ReadAllText(args[1]));
            Console.WriteLine(yoficator.Yoficate());
        }
    }
}
