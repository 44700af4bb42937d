// Part of the phone stand-in: one numbered thing on the screen and what the user can do to it.
using System;

namespace Device
{
    internal sealed class ScreenElement
    {
        public string Line { get; set; }

        /// <summary>
        /// Taps it; null when tapping it does nothing.
        /// </summary>
        public Action Tap { get; set; }

        /// <summary>
        /// Replaces its text (or value); null when it takes no typing.
        /// </summary>
        public Action<string> Type { get; set; }

        /// <summary>
        /// Chooses one of its choices; null when it has none.
        /// </summary>
        public Action<string> Pick { get; set; }
    }
}
