using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The client's reports: an error logged in the running game goes to the report service, or is kept for the next
    // login when no report service answers.
    public class ReportTests
    {
        [Fact]
        public void AnErrorIsSavedWhenNoReportServiceAnswers()
        {
            PlayerPrefs.DeleteKey("Error_1");
            var exceptions = StartTests.Run("MainScene", 1f);

            Debug.LogError("report test error");
            Engine.Run(2f);

            Assert.Empty(exceptions);
            Assert.Contains("report test error", PlayerPrefs.GetString("Error_1"));
        }
    }
}
