// Stand-in for the maker's common library (Unicon.Common), not in the tree.
using System;

namespace Unicon.Common.Connection.Exceptions
{
    public class InvalidPortException : Exception
    {
        public InvalidPortException(string message) : base(message) { }
    }
}
