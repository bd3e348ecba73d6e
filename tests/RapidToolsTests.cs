using System;
using Xunit;

namespace RapMan.Tests
{
    /// <summary>
    /// The refusals that the jobs rest on, through the program's own service calls.
    /// </summary>
    public class RapidToolsTests
    {
        [Fact]
        public void WrongKillCodeIsRefusedAndTheFileStays()
        {
            RapidTools.Login("demo", "secret");
            Assert.False(RapidTools.DeleteFile("1004", "k1005"));
            Assert.Contains("Metropolis.part1.rar", Program.RawList);
        }

        [Fact]
        public void TitleSearchWithoutMatchGivesNoTitleAndNoUrl()
        {
            string title;
            Assert.Equal("", RapidTools.GetIMDB("Metropolis Nosferatu", out title));
            Assert.Equal("", title);
        }
    }
}
