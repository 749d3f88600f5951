namespace Wts.Crypt
{
	/// <summary>
	///	Enkrypterar och dekrypterar ett minnesblock med en nyckel.
	///	Endast tecken i intervallet 32-126 påverkas.
	/// </summary>
	public class Crypt
	{
		/// <summary>
		///   Skall enkrypteras
		/// </summary>
		public const int CR_ENCRYPT=0;
		/// <summary>
		///   Skall dekrypteras
		/// </summary>
		public const int CR_DECRYPT=1;
		
		// Internal variables
		private long lKey;
		private long iSalt;

		/// <summary>
		/// Constructor call to initialize crypt class.
		/// </summary>
		/// <param name="key">Key to be used.</param>
		public Crypt( char[] key )
		{
			// Seeds lKey and iSalt with the key length, then runs the key bytes through the
			// cipher. The starting state therefore depends on both the key's length and its
			// content.
			byte[] ptr = new byte[key.Length];
			for ( int i=0;i < key.Length ; i++ )
				ptr[i] = (byte)key[i];

			DoCrypt(null, key.Length, 0);
			DoCrypt(ptr,  key.Length, 0);
		}

		// Begränsa till 0-25
		private long mod26(long val)
		{
			for (;val >= 2600L; val -= 2600L);
			for (;val >=  260L; val -=  260L);
			for (;val >=   26L; val -=   26L);
			for (;val < 0L; val += 26L);
			return val;
		}

		// Begränsa till 0-94
		private long mod95(long val)
		{
			// Reduces by repeated subtraction to the range 0 to 94; for example, -3 gives 92.
			for (;val >= 9500L; val -= 9500L);
			for (;val >= 950L;  val -= 950L);
			for (;val >= 95L;   val -=  95L);
			for (;val < 0L; val += 95L);
			return val;
		}

		
		/// <summary>
		/// Crypt code call to encrypt/decrypt bytes in char bfr ptr wiht length len.
		/// </summary>
		/// <param name="bptr">Memoryblock to be encrypted</param>
		/// <param name="len">The length of the memory block to be encrypted</param>
		/// <param name="decrypt">Flag. Can be CR_ENCRYPT(0) or CR_DECRYPT(1) </param>
		public void DoCrypt( byte[] bptr, long len, long decrypt )
		{
			if ( bptr == null )
			{
				this.lKey =  len;  
				this.iSalt = len;
				return ;
			} 

			long bValue;
			long upd=0;

			while (len-- > 0)
			{
				bValue = bptr[upd];

				// Only bytes from 32 to 126 change, and they stay in that range, so length and all
				// other bytes are preserved.
				if ( bValue >= 32 && bValue <= 126 )
				{
					lKey &= 0x1fffffff;
					if ((lKey & 0x10000000) == 0x10000000)
						lKey ^= 0x40a001;

					// The same formula both encrypts and decrypts, because (k − (k − p)) mod 95 =
					// p.
					bValue = this.mod95( lKey %95 - (bValue-32) ) + 32;
					if (++iSalt >= 20857)
					  iSalt = 0;

					lKey = lKey + lKey + bValue + bptr[upd] + iSalt;
					// In both modes the plaintext byte is added. This keeps the key state equal on
					// both sides, provided they process the same bytes in the same order.
					lKey += decrypt == 1 ? bValue : bptr[upd];
				}
				bptr[upd] = (byte)bValue;
				upd++;
			}
			return ;
		}
	}
}
