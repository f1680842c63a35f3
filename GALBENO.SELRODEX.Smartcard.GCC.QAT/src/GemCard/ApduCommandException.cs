using System;

namespace GemCard
{
    /// <summary>
    /// APDU command exception, 
    /// this exception can be throw, if the document is not a valid one or missing a certain tag
    /// </summary>
    public class ApduCommandException : System.Exception
    {
        /// <summary>
        /// Indicate that the document is not a valid one
        /// </summary>
        public const string NotValidDocument = "The file is not a valid APDU command document";
        
        /// <summary>
        /// Indicate the parameter Le format is incorrect
        /// </summary>
        public const string ParamLeFormat = "Le parameter format is not correct";
        
        /// <summary>
        /// Indicate that the sequence is missing an APDU command
        /// </summary>
        public const string MissingApduOrCommand = "An Apdu or a Sequence is missing in this Sequence";
        
        /// <summary>
        /// Indicate that the command is no found in a document
        /// </summary>
        public const string NoSuchCommand = "No such APDU command in the document";
        
        /// <summary>
        /// Indicate that the sequence in not a valid one
        /// </summary>
        public const string NoSuchSequence = "No such APDU sequence in the document";

        /// <summary>
        /// the constructor for the exception
        /// </summary>
        public ApduCommandException()
            : base("APDU command exception")
        { }

        /// <summary>
        /// the constructor for the exception
        /// </summary>
        /// <param name="Message">message for the exception</param>
        public ApduCommandException(string Message)
            : base(Message)
        { }
    }
}
