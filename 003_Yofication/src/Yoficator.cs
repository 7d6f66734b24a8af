/*
 * Restores the letter ё in Russian text using a dictionary of ё-words. init parses the
 * newline-separated dictionary into lowercase ё-forms (words) and a parallel list with ё written
 * as е (deYowords), so one index links each pair. find_words records the offset and length of
 * every word in the text that contains е or Е. replace_words_fast looks each recorded word up and
 * overwrites its letters in a copy of the text, keeping the original case. The dictionary lists
 * and the text must be set through init, SetText or the three-argument Yoficate before find_words
 * runs.
 */
using System.Linq;
using System.Text;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yofication
{
    public class Yoficator
    {
        public double percent = 0;
        public int counter = 0;

        string dict = "";
        string srcText = "";
        List<WordDescriptor> descriptors = new List<WordDescriptor>();

        List<int> wordPointers = new List<int>();
        public List<string> words = new List<string>();
        public List<string> deYowords = new List<string>();
        string resText = "", resTextFast = "";

        public List<string> init(string dict)
        {
            return init(dict, "");
        }

        public List<string> init(string dict, string text)
        {
            this.dict = dict;
            // The appended space gives the last word a non-letter after it, so find_words can
            // close that word. resText keeps the unpadded text, and descriptor offsets stay valid
            // in it because no word covers the padding.
            srcText = text + ' ';
            resText = text;

            words = process_dict(dict);
            deYowords = words.Select(deyoficate).ToList();
            return words;
        }

        public void SetText(string text)
        {
            srcText = text + ' ';
            resText = text;
            resTextFast = "";
        }

        public string Yoficate()
        {
            descriptors.Clear();
            find_words();

            resTextFast = replace_words_fast();

            return resTextFast;
        }


        /// <summary>
        /// dictionary and dyd must be index-aligned like words and deYowords, e.g. "всё" at the
        /// same index as "все", or replace_word copies letters from the wrong entry.
        /// </summary>
        public string Yoficate(List<string> dictionary, List<string> dyd, string text)
        {
            words = dictionary;
            deYowords = dyd;
            descriptors.Clear();
            srcText = text + ' ';
            resText = text;
            resTextFast = "";
            find_words();
            return replace_words_fast();
        }


        /// <summary>
        /// Each replacement has the length of the word it replaces, so removing and inserting at
        /// one descriptor leaves the offsets of later descriptors unchanged.
        /// </summary>
        public void replace_words()
        {
            for (int i = 0; i < descriptors.Count; i++)
            {
                var tstr = replace_word(descriptors[i].word);
                resText = resText.Remove(descriptors[i].startindex, descriptors[i].length);
                resText = resText.Insert(descriptors[i].startindex, tstr);
            }
        }

        /// <summary>
        /// Relies on descriptors being in ascending startindex order, the order find_words adds
        /// them in. Text before the next descriptor is copied as is; at its start the replacement
        /// is appended and i jumps past the word. Output accumulates in resTextFast, so that field
        /// must be empty beforehand.
        /// </summary>
        public void replace_words_fast_()
        {

            int count = 0;
            for (int i = 0; i < resText.Length; i++)
            {
                if (count < descriptors.Count)
                {
                    if (i < descriptors[count].startindex)
                    {
                        resTextFast += resText[i];
                    }
                    else
                    {
                        resTextFast += replace_word(descriptors[count].word);
                        i += descriptors[count].length - 1;
                        count++;
                    }
                }
                else
                    resTextFast += resText[i];
            }
        }

        /// <summary>
        /// Same walk as replace_words_fast_, but builds a local string and returns it instead of
        /// appending to resTextFast.
        /// </summary>
        public string replace_words_fast__()
        {
            string res = "";
            int count = 0;
            for (int i = 0; i < resText.Length; i++)
            {
                if (count < descriptors.Count)
                {
                    if (i < descriptors[count].startindex)
                    {
                        res += resText[i];
                    }
                    else
                    {
                        res += replace_word(descriptors[count].word);
                        i += descriptors[count].length - 1;
                        count++;
                    }
                }
                else
                    res += resText[i];
            }
            return res.ToString();
        }

        /// <summary>
        /// Each descriptor is handled in its own Parallel.For iteration, writing into one
        /// StringBuilder copy of resText. A replacement has the word's length and descriptors do
        /// not overlap, so each iteration writes its own range. Words whose lookup yields no ё are
        /// left as they are.
        /// </summary>
        public string replace_words_fast()
        {
            StringBuilder tempstr = new StringBuilder(resText);
            Parallel.For(0, descriptors.Count, i =>
            {
                string tstr = replace_word(descriptors.ElementAt(i).word);

                if ((tstr.Contains('ё') || tstr.Contains('Ё')))
                    for (int j = 0; j < tstr.Length; j++)
                    {
                        tempstr[descriptors.ElementAt(i).startindex + j] = tstr[j];
                    }
            }
            );
            return tempstr.ToString();
        }

        string replace_word(string wsrc)
        {
            // Linear search on the lowercase form, so "Все" is searched as "все"; without a match
            // the word is returned unchanged.
            int index = deYowords.IndexOf(wsrc.ToLower());

            if (index == -1)
                return wsrc;

            string src = words[index];
            string res = "";
            // Case is copied position by position: for "Все" matched to "всё", 'В' is upper, so
            // 'в' becomes 'В', giving "Всё". This indexing relies on the dictionary entry having
            // the same length as the word.
            for (int i = 0; i < wsrc.Length; i++)
            {
                if (char.IsUpper(wsrc[i]))
                    res += src[i].ToString().ToUpper();
                else
                    res += src[i].ToString().ToLower();
            }
            return res;
        }
        /// <summary>
        /// A word starts at a Cyrillic character and runs through the following letters up to the
        /// first non-letter. It is stored only if it contains е or Е. Trace for "Все ели. ": "Все"
        /// gets start 0 and length 3, and "ели" gets start 4 and length 3.
        /// </summary>
        public void find_words()
        {
            int strlen = srcText.Count();
            for (int i = 0; i < strlen; ++i)
            {
                int startindex = 0;
                int endindex = 0;
                int wordlen = 0;
                bool containsbad = false;
                if (srcText[i].IsCyrylic())
                {
                    startindex = i;

                    for (int j = i; j < strlen; j++)
                    {
                        if (!containsbad)
                            switch (srcText[j])
                            {
                                case 'е':
                                case 'Е':
                                    containsbad = true; break;
                                default:
                                    if (!char.IsLetter(srcText[j]))
                                    {
                                        // Setting j to strlen makes the check below leave the
                                        // inner loop. Setting i to j makes the outer ++i resume
                                        // just after the delimiter.
                                        i = j; j = strlen; // break all
                                        break;
                                    }
                                    continue;
                            }

                        if (j >= strlen) break;
                        if (!char.IsLetter(srcText[j])) // not part of word
                        {
                            endindex = j;
                            wordlen = endindex - startindex;
                            i = endindex;
                            if (containsbad) // добавим слово только когда оно содержит е либо Е
                            {
                                var descriptor = new WordDescriptor();
                                descriptor.startindex = startindex;
                                descriptor.length = wordlen;
                                descriptor.word = srcText.Substring(descriptor.startindex, descriptor.length);
                                descriptors.Add(descriptor);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a dictionary form to its spelling without ё, e.g. "всё" to "все", keeping the
        /// length.
        /// </summary>
        static string deyoficate(string str)
        {
            str = str.Replace('ё', 'е');
            return str.Replace('Ё', 'Е');
        }

        static List<string> process_dict(string tdict)
        {
            /// лям-фильтр - подредактируем список словевтчиков до нужного формата    
            var res = new List<string>();
            // A line counts as a comment only if '#' is its very first character, which is checked
            // before trimming, so " #x" is kept as a word. Trim also strips the '\r' left by CRLF
            // line endings.
            tdict.Split('\n').ToList().ForEach((x) =>
            {
                // берем весь список
                if (x.Count() > 0 && x.ElementAt(0) != '#') // не комент
                {
                    x = x.Trim();
                    if (x != "") res.Add(x.ToLower()); // закидываем в результат и приводим все к нижнему регистру
                }
            });
            res.RemoveAll((x) => x.Last() == '?'); // смысла нет, если все вопросительные не заменить, нажимать иначе предыдущие       
            return res; // результат - словарь
        }
    }
}
