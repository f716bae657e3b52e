namespace Velteto.NTsil.Sam
{
    /// <summary>
    /// Error codes mapped from response status strings. Numeric values are explicit and Other is
    /// zero, so a default value means unknown.
    /// </summary>
    public enum SamError
    {
        /// <summary>
        /// Unknown error.
        /// </summary>
        Other = 0,

        /// <summary>
        /// A password is required to enter setup mode.
        /// </summary>
        NoPassword = 1,

        /// <summary>
        /// The provided password is not valid.
        /// </summary>
        BadPassword = 2,

        /// <summary>
        /// Non-empty password is not provided.
        /// </summary>
        NoNewPassword = 3,

        /// <summary>
        /// Supplied password is too short.
        /// </summary>
        ShortNewPassword = 4,

        /// <summary>
        /// Supplied password is too long.
        /// </summary>
        LongNewPassword = 5,

        /// <summary>
        /// Password is not set.
        /// </summary>
        PasswordNotSet = 6,

        /// <summary>
        /// Certificate failed date check.
        /// </summary>
        FailedTime = 7,

        /// <summary>
        /// Failed time value overflow.
        /// </summary>
        TimeOverflow = 8,

        /// <summary>
        /// Valid signing request is not supplied.
        /// </summary>
        NoClientSigningRequest = 9
    }
}
