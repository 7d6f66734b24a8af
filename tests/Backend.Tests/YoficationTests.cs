/*
 * Exercises Yoficator, which restores the letter ё in Russian text from a dictionary of ё-words,
 * together with the string and char extensions it uses. init takes a dictionary text with one word
 * per line and either returns the word list or also sets the text to work on. Yoficate then
 * rewrites that text and keeps each word's case. SetText supplies new text for the same
 * dictionary, and a second init replaces the dictionary.
 */
using System.Collections.Generic;
using Xunit;
using Yofication;

namespace Backend.Tests
{
    public class YoficationTests
    {
        /// <summary>
        /// Lines starting with # and entries ending in ? are not taken as words, so only three of
        /// the five lines count.
        /// </summary>
        private const string Dictionary = "# comment line\nёлка\nещё\nчёрный\nвсё?\n";

        [Fact]
        public void InitThenYoficateRestoresYoKeepingTheCase()
        {
            Yoficator yoficator = new Yoficator();
            yoficator.init(Dictionary, "Елка и ЕЩЕ черный дом");
            // Елка becomes Ёлка and ЕЩЕ becomes ЕЩЁ, each keeping its own case.
            Assert.Equal("Ёлка и ЕЩЁ чёрный дом", yoficator.Yoficate());
        }

        [Fact]
        public void CommentsAndQuestionedEntriesAreNotWords()
        {
            Assert.Equal(new List<string> { "ёлка", "ещё", "чёрный" }, new Yoficator().init(Dictionary));
        }

        [Fact]
        public void SetTextYoficatesANewTextWithTheSameDictionary()
        {
            Yoficator yoficator = new Yoficator();
            yoficator.init(Dictionary, "елка");
            yoficator.Yoficate();
            yoficator.SetText("Черный кот, все дома");
            // все stays unchanged because всё? was left out of the dictionary.
            Assert.Equal("Чёрный кот, все дома", yoficator.Yoficate());
        }

        [Fact]
        public void YoficateWithListsMadeBeforehand()
        {
            List<string> words = new List<string> { "мёд" };
            List<string> deYowords = new List<string> { "мед" };
            // The two lists line up by index, with the second holding each word's form without ё.
            Assert.Equal("Мёд и пчелы", new Yoficator().Yoficate(words, deYowords, "Мед и пчелы"));
        }

        [Fact]
        public void ASecondInitPairsTheNewDictionaryWithItsOwnWords()
        {
            Yoficator yoficator = new Yoficator();
            yoficator.init("ёлка\nещё\n", "елка");
            yoficator.Yoficate();
            yoficator.init("мёд\nещё\n", "еще мед");
            // The second dictionary supplies the ё-forms for both еще and мед.
            Assert.Equal("ещё мёд", yoficator.Yoficate());
        }

        [Fact]
        public void ReplaceWholeWordReplacesWholeWordsOnly()
        {
            Assert.Equal("dog, cats and dog", "cat, cats and cat".ReplaceWholeWord("cat", "dog"));
        }

        [Fact]
        public void ReplaceWholeWordSkipsAMatchThatFollowsALetter()
        {
            // A match that touches a letter is left alone, so neither cat in catcat changes, and
            // neither does the cat in acat; cat1 also stays, while the final cat is replaced.
            Assert.Equal("catcat", "catcat".ReplaceWholeWord("cat", "dog"));
            Assert.Equal("acat cat1 dog", "acat cat1 cat".ReplaceWholeWord("cat", "dog"));
        }

        [Fact]
        public void IsRussionLetterAcceptsTheRussianAlphabetOnly()
        {
            Assert.True('А'.IsRussionLetter() && 'я'.IsRussionLetter() && 'Ё'.IsRussionLetter() && 'ё'.IsRussionLetter());
            // є is Cyrillic but not part of the Russian alphabet, so IsRussionLetter rejects it
            // while IsCyrylic accepts it.
            Assert.False('a'.IsRussionLetter() || '1'.IsRussionLetter() || 'є'.IsRussionLetter());
        }

        [Fact]
        public void IsCyrylicTestsTheCyrillicBlock()
        {
            Assert.True('ж'.IsCyrylic() && 'є'.IsCyrylic());
            Assert.False('z'.IsCyrylic() || ' '.IsCyrylic());
        }
    }
}
