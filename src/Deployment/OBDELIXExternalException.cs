/*
 * Wraps any exception thrown by a deployment action's own code under one fixed message, keeping
 * the original as the inner exception.
 */
using System;

namespace ObroVik.Deployment {
    internal class OBDELIXExternalException : Exception {
        public OBDELIXExternalException(string message, Exception innerException)
            : base(message, innerException) {
        }

        public static OBDELIXExternalException Wrap(Exception err) {
            return new OBDELIXExternalException("An error occurred in the code of the deployment action.", err);
        }
    }
}
