/// <summary>
/// $B%P%$%J%j%G!<%?$r(BUTF8$B$GFI$_=q$-$9$k$?$a$N%f!<%F%#%j%F%#(B
/// </summary>
public class BinUtils
{
	//byte$B$NFI$_=P$7$H=q$-9~$_(B
    /// <summary>
    /// $B=q$-9~$_(B
    /// </summary>
    /// <param name="data">$B;HMQ%G!<%?(B</param>
    /// <returns>$BJ8;zNs(B</returns>
    public static sbyte ReadSignedByte(byte [] buf, int ptr)
    {
        // A byte with its top bit set becomes negative, e.g. 0xFF gives 255-256 = -1, while 0x7F
        // stays 127.
        return  (sbyte)((buf[ptr] >> 7 == 1)? buf[ptr] - 256 : buf[ptr]);
    }


    //$B@w$NFI$_=P$7$H=q$-9~$_(B
    public static float ReadPackedFloat(byte[] buf, int ptr) {
        // The high nibble is the whole part and the low nibble adds tenths, e.g. 0x35 gives 3 +
        // 5/10 = 3.5.
        return (float)((buf[ptr] >> 4)+(buf[ptr] & 0xf)/10d);
    }

	//byte$B$NFI$_=P$7$H=q$-9~$_(B
	/// <summary>
	/// $B=q$-9~$_(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackByte( byte data )
	{
		// The result is one char whose code equals the byte, so each char of a packed string
		// carries one byte value from 0 to 255.
		string	result = string.Empty + System.Convert.ToChar( data );
		return result;
	}

	/// <summary>
	/// $B@0?tN`$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="buf">$BFI$_=P$7$F(B</param>
	/// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B</param>
	/// <returns>$B=q$-9~$_$?$$@0?tN`(B</returns>
	public static short ReadShort( byte[] buf, int ptr )
	{
		// Little-endian, low byte first, e.g. 0x34,0x12 gives 0x1234 = 4660; sums above 32767 wrap
		// in the cast, so 0xFF,0xFF gives -1.
		return (short)( buf[ptr]+(buf[ptr+1]<<8) );
	}

	/// <summary>
	/// $B@0?tN`$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackShort( short data )
	{
		// The low byte is written first, matching ReadShort; the byte cast keeps only the low 8
		// bits, so -1 packs as two 0xFF chars.
		string	result = string.Empty + System.Convert.ToChar( (byte)( data&0xff ) );
		result += System.Convert.ToChar( (byte)( data>>8 ) );
		return result;
	}
	/// <summary>
	/// $B@0?tN`$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackShort( ushort data )
	{
		// Same two-char layout for unsigned values, e.g. 65535 gives two 0xFF chars.
		string	result = string.Empty + System.Convert.ToChar( (byte)( data&0xff ) );
		result += System.Convert.ToChar( (byte)( data>>8 ) );
		return result;
	}

	/// <summary>
	/// $B@0?tHO$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="buf">$BFI$_=P$7$F(B</param>
	/// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B</param>
	/// <returns>$B=q$-9~$_$?$$@0?tHO(B</returns>
	public static int ReadInt( byte[] buf, int ptr )
	{
		// Four bytes, little-endian; the top byte shifted by 24 sets the sign, so four 0xFF bytes
		// give -1.
		return buf[ptr]+(buf[ptr+1]<<8)+(buf[ptr+2]<<16)+(buf[ptr+3]<<24);
	}

	/// <summary>
	/// $B@0?tHO$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackInt( int data )
	{
		// Masking each shifted value keeps sign extension of negative input out of the chars; the
		// layout matches ReadInt.
		string	result = string.Empty + System.Convert.ToChar( (byte)( data&0xff ) );
		result += System.Convert.ToChar( (byte)( (data>>8)&0xff ) );
		result += System.Convert.ToChar( (byte)( (data>>16)&0xff ) );
		result += System.Convert.ToChar( (byte)( (data>>24)&0xff ) );
		return result;
	}

	/// <summary>
	/// $B@0?tHO$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="buf">$BFI$_=P$7$F(B</param>
	/// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B</param>
	/// <returns>$B=q$-9~$_$?$$@0?tHO(B</returns>
	public static ulong ReadLong( byte[] buf, int ptr )
	{
		// Each byte is cast to ulong before shifting, because an int shift count is taken modulo
		// 32, so a shift by 32 or more on an int would not move the byte into the upper half.
		return buf[ptr]+((ulong)buf[ptr+1]<<8)+((ulong)buf[ptr+2]<<16)+((ulong)buf[ptr+3]<<24)+((ulong)buf[ptr+4]<<32)+((ulong)buf[ptr+5]<<40)+((ulong)buf[ptr+6]<<48)+((ulong)buf[ptr+7]<<56);
	}
	//$B=q$-9~$_;~$N:GBg9'$5$O(B128 byte$B$^$G!J(Bsbyte$B7?$N:GBgCM(B*2$B!K(B
	//strPackLength$B$O$=$N$3$H$r9M;!$7$F(B
	//unicode - utf8$B=q$-9~$_$H$N4V$N0c$$$r6=L#$J$$;~$O$=$l$/$S$i!u(B
    /// <summary>
    /// $BJ8;zNs$NFI$_=P$7$H=q$-9~$_(B
    /// </summary>
    /// <param name="buf">$BFI$_=P$7$F(B</param>
    /// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B[inout]</param>
    /// <param name="length_as_short">$BD9$5$r(Bshort$B7?$G5-O?$7$F$$$k$+(B(false:byte$B7?$GCMF~$j!"(Btrue:short$B7?$GCMF~$j(B)</param>
    /// <returns>$BFI$_=P$7$?J8;zNs(B</returns>
    public static string ReadString( byte[] buf, int ptr, bool length_as_short = false )
    {
        // ptr is passed by value, so the caller must itself skip the prefix plus the length to
        // reach the next field.
        string	result = string.Empty;
		int	l = 0;

		// With a short prefix, lengths above 32767 read back as negative, and the loop then
		// returns an empty string.
		if( length_as_short ) {
			l = ReadShort(buf,ptr);
			ptr += 2;
		}
		else	l = buf[ptr++];

		// Each byte becomes one char, so the result has exactly l chars; a length that runs past
		// the buffer throws IndexOutOfRangeException.
		while( l > 0 ) {
			result += System.Convert.ToChar( buf[ptr] );
			ptr++; l--;
		}
		return result;
	}

	/// <summary>
	/// $BJ8;zNs$NFI$_=P$7$H=q$-9~$_(B
	/// </summary>
	/// <param name="buf">$BFI$_=P$7$F(B</param>
	/// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B[inout]</param>
	/// <returns>$BFI$_=P$7$?J8;zNs(B</returns>
	public static string ReadBigString( byte[] buf, int ptr )
	{
		string	result = string.Empty;
		int	l = 0;

		// The length prefix is four bytes, read by ReadInt.
		l = ReadInt( buf, ptr );
		ptr += 4;

		while( l > 0 ) {
			result += System.Convert.ToChar( buf[ptr] );
			ptr++; l--;
		}
		return result;
	}

	//$BJ8;zNs$r8GDj(B128 byte$B$^$G$7$+H4$-=P$5$J$$!#(B
	//$B$9$N$G!"(B128byte$B$r1[$($k$b$N$O(BRead/Pack $B30$7$F$*$/$3$H!#(B
    //C#$B$NJ8;zNs(B32768byte$B!J(Bshort$B7?$N:GBgCM!K?t$^$G(B1$B%P%$%H$G9T$1$k!#(B
    //byte$BJ8;zO3E*$J07$$(B
    /// <summary>
    /// $BJ8;zNs$NFI$_=P$7$H=q$-9~$_!J(BORG : short$B7?J8;z?t$^$G(B1byte$B!K(B
    /// </summary>
    /// <param name="data">$B;HMQ%G!<%?(B</param>
    /// <returns>$BJ8;zNs(B</returns>
    public static string PackString( string data) 
    {
        string s = string.Empty;
        // The length is cast to short, so strings longer than 32767 chars store a wrapped length.
        short len = (short)data.Length;            //$BJ8;zNs$N>uBV$rD4$Y$k$?$a$KD9$5$r5-O?(B
        s += BinUtils.PackShort( len );
		// The chars are appended unchanged after the two-char length, e.g. "ab" packs as chars 2,
		// 0, 'a', 'b', which ReadString with length_as_short reads back when each char is at most
		// 0xFF.
		s += data;

        return s;
    }

	/// <summary>
	/// $BJ8;zNs$NFI$_=P$7$H=q$-9~$_!J(BORG : int $BJ8;z?t$^$G(BUTF-16byte$B!K(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackBigString( string data) 
	{
		string s = string.Empty;
		int len = (int)data.Length; //$BJ8;zNs$N>uBV$rD4$Y$k$?$a$KD9$5$r5-O?(B
		// The four-char length prefix pairs with the ReadInt in ReadBigString.
		s += BinUtils.PackInt( len );
		s += data;

		return s;
	}

	//unicode$B$N%9%H%j!<%`$HJ8;zNsMs$NMWAG:n@.!'(Bstring->byte[] , byte[]->string
	//RC3$B$NHO0O$H$O0[$J$k$N$G(BKanji$B%/%i%9$KL\?T$r$D$1$k(B
    /// <summary>
    /// $B%f%K%3!<%I%Q%C%1!<%8$NFI$_$@$7!J(BCHAR[BYTE]$B7?+`!K(B
    /// </summary>
    /// <param name="buf">$BFI$_=P$7$F!J(BRC3$B!J(BCHAR[SHORT]$B7?+`!K!K(B</param>
     /// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B[inout]</param>
    /// <returns>$BFI$_=P$7$?J8;zNs!J(BRC3$B7?+`!K(B</returns>
    
	public static string ReadUnicode( byte[] buf, int ptr ) {
        string	result = string.Empty;
        string	str = string.Empty;
        // l counts characters, not bytes, so the call reads 2 + 2*l bytes.
        int l = BinUtils.ReadShort( buf, ptr );
        ptr += 2;
        while( l > 0 ) {
			// Two bytes, low first, form one UTF-16 code unit, e.g. 0x41,0x00 gives 'A'.
			str = string.Empty + System.Convert.ToChar( buf[ptr]+(buf[ptr+1]<<8) );		//UTF8-UTF16$BJQ49(B
			// A '|' in the data comes back as a newline.
			if( str == "|" ) {
				result += "\n";
			}
			else {
				result += str;
			}
			ptr += 2; l--;
		}
		return result;
	}
	/// <summary>
	/// $B%f%K%3!<%I%Q%C%1!<%8$NFI$_$@$7!J(BCHAR[64]$B7?+`!K(B
	/// </summary>
	/// <param name="buf">$BFI$_=P$7$F!J(BRC3$B!J(BCHAR[48]$B7?+`!K!K(B</param>
	/// <param name="ptr">$B;HMQ3+;O%]%$%s%?(B[inout]</param>
	/// <param name="packflag">$BDL>o<!:v$_(B</param>
	/// <returns>$BJ8;zNs!J(BRC3$B7?+`!K(B</returns>
	public static string ReadBigUnicode( byte[] buf, int ptr ) {
		string	result = string.Empty;
		string	str = string.Empty;

		// Same as ReadUnicode except that the character count is a four-byte int.
		int l = BinUtils.ReadInt( buf, ptr );
		ptr += 4;

		while( l > 0 ) {
			str = string.Empty + System.Convert.ToChar( buf[ptr]+(buf[ptr+1]<<8) );		//UTF8-UTF16$BJQ49(B
			if (str == "|")
			{
				result += "\n";
			}
			else
			{
				result += str;
			}
			ptr += 2; l--;
		}
		return result;
	}

	//$BJ8;zNs$r8GDj(B128byte$B$^$G$7$+H4$-=P$5$J$$(B
	//$B$9$N$G!"(B128byte$B$r1[$($k$b$N$O(BRead/Pack $B30$7$F$*$/$3$H(B
	//short$B7?$N(B65536byte$B!J(Bshort$B7?$N:GBgCM(B*2byte$B!K$^$G(B
	//1$BJ8;z(B2byte$B$KJQ49!#(B
    /// <summary>
    /// $BJ8;zNs$NFI$_=P$7$H=q$-9~$_(B
    /// </summary>
    /// <param name="data">$B;HMQ%G!<%?(B</param>
    /// <returns>$BJ8;zNs(B</returns>
    public static string PackUnicode( string data) 
	{
		string s = string.Empty;
        // The count goes through a short cast, so lengths above 32767 wrap before PackShort writes
        // them.
        int len = (short)data.Length; //$BJ8;zNs$N>uBV$rD4$Y$k$?$a$KD9$5$r5-O?(B
		s += BinUtils.PackShort( (short)len );
		for( ushort i=0;i<len;i++ ) {
			// Each char becomes two chars, low byte then high byte, e.g. "Hi" packs to
			// 2,0,'H',0,'i',0, six chars that ReadUnicode decodes.
			s += BinUtils.PackShort( System.Convert.ToUInt16( data[i] ) );
		}

        return s;
    }

	/// <summary>
	/// $B%f%K%3!<%I%Q%C%1!<%8$NFI$_=P$7$H=q$-9~$_!J(BCHAR[64]$B7?+`!K(B
	/// </summary>
	/// <param name="data">$B;HMQ%G!<%?(B</param>
	/// <returns>$BJ8;zNs(B</returns>
	public static string PackBigUnicode( string data) 
	{
		string	s = string.Empty;
		int len = (int)data.Length;	//$BJ8;zNs$N>uBV$rD4$Y$k$?$a$KD9$5$r5-O?(B
		// A four-char count replaces the short one, so the output pairs with ReadBigUnicode.
		s += BinUtils.PackInt( (int)len );
		for( int i=0;i<len;i++ ) {
			// Each char is written as its UTF-16 code unit in two chars, as in PackUnicode.
			s += BinUtils.PackShort( System.Convert.ToUInt16( data[i] ) );
		}
		
		return s;
	}
}
