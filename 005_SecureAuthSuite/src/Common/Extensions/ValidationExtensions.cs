/*
 * Guard helpers that throw SasException with the supplied message when a value breaks an
 * expectation, and return normally otherwise, so they can serve as precondition checks at the
 * start of a method.
 */
using System.Linq;
using Secure.Auth.Suite.Common.Models;
using System;
using System.Collections.Generic;

namespace Secure.Auth.Suite.Common.Extensions
{
    public static class ValidationExtensions
    {
        public static void ThrowIfNullOrEmpty(this string value, string errorMessage)
        {
            if (String.IsNullOrEmpty(value))
                throw new SasException(errorMessage);
        }

        public static void ThrowIfNullOrEmpty(this Guid value, string errorMessage)
        {
            // default(Guid), which is Guid.Empty, is treated as missing.
            if (value == default(Guid))
                throw new SasException(errorMessage);
        }

        public static void ThrowIfNullOrEmpty<T>(this ICollection<T> value, string errorMessage)
        {
            // A null collection is rejected before LINQ Any() checks for at least one element.
            if (value == null || !value.Any())
                throw new SasException(errorMessage);
        }

        public static void ThrowIfNull(this object value, string errorMessage)
        {
            if (value == null)
                throw new SasException(errorMessage);
        }

        public static void ThrowIfNotNull(this object value, string errorMessage)
        {
            if (value != null)
                throw new SasException(errorMessage);
        }

        /// <summary>
        /// Inverts the flag and reuses ThrowIfFails, so this throws when value is true.
        /// </summary>
        public static void ThrowIfSucceeds(this bool value, string errorMessage)
        {
            (!value).ThrowIfFails(errorMessage);
        }

        public static void ThrowIfFails(this bool value, string errorMessage)
        {
            if (!value)
                throw new SasException(errorMessage);
        }
    }
}
