// Stands in for the devDept Eyeshot licence check. The licence service cannot be had: every key is refused.
using System;

namespace devDept.Eyeshot.Licensing
{
    public static class EyeshotLicense
    {
        /// <summary>Checks a licence key. This stand-in has no licence service, so no key is valid.</summary>
        public static void Validate(string key)
        {
            throw new UnauthorizedAccessException("The Eyeshot licence cannot be validated: this build has no licence service.");
        }
    }
}
