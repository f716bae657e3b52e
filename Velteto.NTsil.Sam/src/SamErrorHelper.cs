/*
 * Maps the status strings of SAM replies to SamError values; Request calls GetError when a reply's
 * status is not ok.
 */
using System;

namespace Velteto.NTsil.Sam
{
    internal static class SamErrorHelper
    {
        public static SamError GetError(this string status)
        {
            switch (status)
            {
                // ok is a success status, so asking for its error is a caller mistake and throws.
                case "ok": throw new InvalidOperationException("Status 'ok' is not an error");
                case "no-password": return SamError.NoPassword;
                case "bad-password": return SamError.BadPassword;
                case "no-new_password": return SamError.NoNewPassword;
                case "short-new_password": return SamError.ShortNewPassword;
                case "long-new_password": return SamError.LongNewPassword;
                case "password-not-set": return SamError.PasswordNotSet;
                case "failed-time": return SamError.FailedTime;
                case "time-overflow": return SamError.TimeOverflow;
                case "no-csr": return SamError.NoClientSigningRequest;
                // Any unlisted status string becomes Other, as does null.
                default: return SamError.Other;
            }
        }
    }
}
