using System.Text ; 

/// <summary>
/// Singleton that scrambles text with a repeating key and writes each result character as two
/// letters of the base64 alphabet.
/// </summary>
public class EncryptorDecryptor
{
	//private constructor
    private EncryptorDecryptor ()
	{
    }

	//singleton instance
    private static EncryptorDecryptor _instance = null ;

	//singleton instance getter
    public static EncryptorDecryptor Instance 
	{
		get 
		{
	      	if( _instance == null ) 
			{
	        	_instance = new EncryptorDecryptor () ;
	        	// The decode table is filled here, so this must run before any decrypt.
	        	_instance.init () ;
	      	}
	      	return _instance ;
    	}
  	}

	private const string DEFAULT_KEY = "DEFAULT_KEY_PLACEHOLDER" ;

  	private int[] _decodeBase64Table ;
  	private const string ENCODE_BASE_64_TABLE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/" ;

  	private void init()
  	{
	    // Covers character codes 0 to 255. Characters outside the alphabet map to 0.
	    _decodeBase64Table = new int [256] ;
		for (int cpt = 0; cpt < ENCODE_BASE_64_TABLE.Length ; cpt++)
		{
			char tableChar = ENCODE_BASE_64_TABLE[cpt];
			_decodeBase64Table[tableChar] = cpt ;
		}
	}

  // Takes a string to be encrypted, with an optional user defined key.
  // Returns an encrypted B64 string.
  public string EncryptAndBase64( string stringToEncrypt, string key )
  {
    // A non-empty input needs a non-empty key, because key[0] is read for the first character.
    if ( key == null ) key = DEFAULT_KEY ;

    StringBuilder sbuilder = new StringBuilder (string.Empty) ;

    int keyLength = key.Length; 
    int strLength = stringToEncrypt.Length;

    int keyCounter = 0; /*We use this variable in place of a loop counter to cycle through our key. */
    int strCounter = 0;

    char primaryKeyStream = (char) 0;
    char rotatingMult = (char) 1;

    for(;strCounter < strLength ; strCounter++) 
    {
      const char t128 = (char) 128 ;

      // Key byte = (key char * multiplier + offset) % 128. E.g. 'A' (65) on the second pass gives
      // (65*2+7)%128 = 9.
      char primaryKey = (char) ( ( key[keyCounter] * rotatingMult + primaryKeyStream ) % t128 );
      char encryptedChar = (char) ( stringToEncrypt[strCounter] ^ primaryKey );

      // Each character splits into two 4-bit halves, doubling the length. Input must stay below
      // 1024 so the high half indexes inside the 64-entry table. 8-bit text only produces 'A' to
      // 'P'.
      sbuilder.Append (ENCODE_BASE_64_TABLE[encryptedChar >> 4]) ;
	  sbuilder.Append (ENCODE_BASE_64_TABLE[encryptedChar & 0x0f]) ;


      /*
       * # Keeps track of the position in the key. When we reach the end of the key,
       * # we reset it to 0, otherwise increment it. 
       */
       if( ( ++keyCounter ) >= keyLength )
       {
        keyCounter = 0;
		// After each full pass through the key, the offset and multiplier change, so the keystream
		// does not repeat with the key.
		primaryKeyStream += (char) 7 ;
		rotatingMult++ ;
       }
    }
    return sbuilder.ToString () ;
  }

  
  // Takes a string to be dencrypted, with an optional user defined key. Should be the same key
  // used to encrypt the string.
  // Returns a Decryted string.
  public string DecryptAndBase64( string stringToDecrypt, string key )
  {
    	if ( key == null ) key = DEFAULT_KEY ;

	    StringBuilder sbuilder = new StringBuilder (string.Empty) ;
	    
		int keyLength = key.Length; 
	    // An odd trailing character is ignored.
	    int strLength = stringToDecrypt.Length / 2;
	
	    int keyCounter = 0; /*We use this variable in place of a loop counter to cycle through our key. */
	
	    char primaryKeyStream = (char) 0;
	    char rotatingMult = (char) 1;
	
	    for ( int cpt = 0 ; cpt < strLength ; cpt++ )
		{
		  char firsthex = stringToDecrypt[2 * cpt] ;
		  char secondhex = stringToDecrypt[2 * cpt + 1] ;

		  // Rejoins the two halves. The keystream below must step exactly as in EncryptAndBase64,
		  // or the output diverges.
		  int highHalf = (char) (_decodeBase64Table [firsthex] << 4 ) ;
		  int lowHalf = (char) (_decodeBase64Table [secondhex]) ;

		  char encryptedChar = (char) ( highHalf | lowHalf ) ;

		  const char t128 = (char) 128 ;
	
	      char primaryKey = (char) ( ( key[keyCounter] * rotatingMult + primaryKeyStream ) % t128 );

		  sbuilder.Append( (char) ( encryptedChar ^ primaryKey ) ) ;
	
	      /*
	       * # Keeps track of the position in the key. When we reach the end of the key,
	       * # we reset it to 0, otherwise increment it. 
	       */
	       if( ( ++keyCounter ) >= keyLength )
	       {
	        keyCounter = 0 ;
			primaryKeyStream += (char) 7 ;
			rotatingMult++ ;
	       }
	    }
    	return sbuilder.ToString () ;
  }
}
