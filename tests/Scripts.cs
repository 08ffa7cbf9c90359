namespace Tests
{
    /// <summary>Typed command scripts shared by the job tests.</summary>
    static class Scripts
    {
        /// <summary>From a fresh start: the tutorial ride to its end, each swipe made while its tip shows.</summary>
        public const string FinishTutorial =
            "tap btnPlay\nwait 3.9\nswipe left\nwait 4\nswipe right\nwait 3.3\nswipe up\nwait 3.2\nswipe up\nwait 1.9\nswipe right\nwait 2\n";
    }
}
