namespace Launcher.Services
{
    /// <summary>
    /// The outcome of a sign-in; a failure carries the error text.
    /// </summary>
    public class LoginAttemptResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
