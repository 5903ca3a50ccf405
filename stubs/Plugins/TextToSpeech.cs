// Stand-in for Plugin.TextToSpeech (the device's speech engine): only what the app calls. It writes what it
// speaks to standard output (through the Android host's screen log).
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.TextToSpeech
{
    public class CrossLocale
    {
        public string Language { get; set; }
    }

    public interface ITextToSpeech
    {
        Task Speak(string text, CrossLocale crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null, CancellationToken cancelToken = default);
    }

    public static class CrossTextToSpeech
    {
        static ITextToSpeech current;

        public static bool IsSupported => true;

        public static ITextToSpeech Current => current ?? (current = new TextToSpeechEngine());

        /// <summary>Stops the engine; the next Current starts a new one.</summary>
        public static void Dispose()
        {
            Xamarin.Forms.Platform.Android.Screen.Show("tts", "stopped");
            current = null;
        }
    }

    sealed class TextToSpeechEngine : ITextToSpeech
    {
        public Task Speak(string text, CrossLocale crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null, CancellationToken cancelToken = default)
        {
            Xamarin.Forms.Platform.Android.Screen.Show("tts", text);
            return Task.CompletedTask;
        }
    }
}
