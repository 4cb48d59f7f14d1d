/*
 * Defines a serializable exception type whose three constructors pass message and inner exception
 * straight to Exception.
 */
using System;

[Serializable]
public class InvalidDataException : Exception
{
    public InvalidDataException()
    {
    }

    public InvalidDataException(string message) : base(message)
    {
    }

    public InvalidDataException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
