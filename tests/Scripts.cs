namespace Tests
{
    /// <summary>Typed command scripts shared by the job tests.</summary>
    static class Scripts
    {
        /// <summary>From a fresh start: the tutorial ride to its end, following its tips.</summary>
        public const string FinishTutorial = "tap btnPlay\nwait 60\n";
    }
}
