using System.Text;
using System.Text.RegularExpressions;

namespace Yofication
{
    public static class StringExtendsionsMethods
    {
        private static readonly Regex regexCyrlics = new Regex(@"\p{IsCyrillic}");

        /// <summary>
        /// Throws on an empty word, since word[0] is read first. A match counts only when the
        /// character before it is not a letter or digit and the one after is neither; otherwise the
        /// matched text is copied unchanged and scanning resumes after it.
        /// </summary>
        public static string ReplaceWholeWord(this string s, string word, string bywhat)
        {
            /// Расширение, заменяет слова в строке, только целыми словами
            /// s - входная строка
            /// word - слово которое ищем
            /// bywhat - слово на которое заменяем

            var firstChar = word[0];
            var res = new StringBuilder();

            bool prevCharIsLetterOrDigit = false;
            int i = 0;

            // цикл по строке
            while (i < s.Length - word.Length + 1)
            {
                bool subsIsPerformed = false; // была ли произведена замена

                char m = s[i]; // выудим символ
                               // вначале проверим, хотя бы первый символ слова совпадает с первым
                if ((m == firstChar) && !prevCharIsLetterOrDigit && (s.Substring(i, word.Length).Equals(word)))
                {
                    subsIsPerformed = true;
                    bool nextCharEndsWord = true;

                    // case when the string that is the part of the word
                    if ((s.Length > (i + word.Length)) && char.IsLetterOrDigit(s[i + word.Length]))
                        nextCharEndsWord = false;

                    if (nextCharEndsWord)
                        res.Append(bywhat);
                    else
                        res.Append(word);

                    prevCharIsLetterOrDigit = char.IsLetterOrDigit(word[word.Length - 1]);
                    i += word.Length;
                }

                if (!subsIsPerformed)
                {
                    prevCharIsLetterOrDigit = char.IsLetterOrDigit(m);// current char
                    res.Append(m);
                    i++;
                }

                // если мы не нашли по данному i, найти со сдвигом i+1 => i++; конец цикла

            }
            if (s.Length - i > 0)
            {
                res.Append(s.Substring(i));
            }
            return res.ToString();
        }

        public static bool IsRussionLetter(this char ch)
        {
            return (ch >= 'А' && ch <= 'я') || ch == 'Ё' || ch == 'ё';
        }

        public static bool IsCyrylic(this char s)
        {
            // Tests a single character against the Unicode Cyrillic block, which covers more than
            // the Russian alphabet.
            return regexCyrlics.IsMatch(s.ToString());
        }
    }
}
