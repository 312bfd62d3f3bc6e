namespace meltetix
{
    /// <summary>
    /// Credentials the login page binds to.
    /// </summary>
    public interface ILoginDataPresenter
    {
        string LoginUserText { get; set; }
        string LoginPasswordText { get; set; }
    }
}
