namespace FastFileTransfer
{
//-------------------------------------------
// Enums for errors on the client or server
//-------------------------------------------

	// Transfer answers which can occur on the client and
	// server. 
	enum TrfAnswer : byte
	{
		// This is no error, it just signifies, that everything
		// is OK and the program can continue with the next step.
		OK = 0,

		Continue = 1,
		
		/// <summary>
		/// Answers are exchanged as one byte, so every value must stay within 0 to 255.
		/// </summary>
		Bad = 2,  
		Retry = 3,
		Error = 4,
		
		/// <summary>
		/// Kept at 255, the top byte value.
		/// </summary>
		UnknownError = 255
	}
	
//-------------------------------------------

}
