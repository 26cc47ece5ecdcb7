using System;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// The execution prepared event args.
    /// </summary>
    public class ExecutionPreparedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the user name the event refers to. It is fixed when the object is built.
        /// </summary>
        private readonly string userName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionPreparedEventArgs"/> class.
        /// </summary>
        /// <param name="userName">
        /// The user name.
        /// </param>
        public ExecutionPreparedEventArgs(string userName)
        {
            this.userName = userName;
        }

        /// <summary>
        /// Gets the UserName.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.userName;
            }
        }
    }
}
