/*
 * Exception carrying a message, optionally wrapping an inner exception.
 */
using System;


public class Assert : Exception
{	
	public Assert(string errorMessage): base(errorMessage)
	{	
	}

	public Assert(string errorMessage, Exception innerEx): base(errorMessage, innerEx)
	{	
	}
}
