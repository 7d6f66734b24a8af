namespace Yofication
{
    /// <summary>
    /// Дескриптор всегда русского слова. Может содержать букву "ё", может нет
    /// </summary>
    public class WordDescriptor
    {
        /// <summary>
        /// Text of a word containing "е" or "Е", taken from the source text; startindex and length
        /// locate it there.
        /// </summary>
        public string word = "";
        public int startindex = 0;
        public int length = 0;
    }
}
