namespace TELTALIA.Models
{
    /// <summary>
    /// The user's answer to the newsletter question.
    /// </summary>
    public enum NewsletterConfirmationState
    {
        NotAccepted,
        Accepted,
        Submitted
    }
}
