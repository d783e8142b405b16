/*
 * Static helpers that encrypt a UTF-8 string with RijndaelManaged and return Base64 or hex text,
 * plus the matching decryptors. All four derive both key and IV from the password with
 * Rfc2898DeriveBytes and a fixed salt at 1000 iterations. The same password therefore yields the
 * same key and IV on every call, so text must be decrypted with the same password and by the
 * method matching its encoding.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
public static class Encrypt
{
	//文字列を暗号化する
	public static string EncryptString(string sourceString, string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();

		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		// With RijndaelManaged defaults of a 256-bit key and a 128-bit block, this yields 32 key
		// bytes and 16 IV bytes.
		GenerateKeyFromPassword(password, rijndael.KeySize, out key,
								rijndael.BlockSize, out iv);
		// Key and IV must be assigned before CreateEncryptor, which captures them.
		rijndael.Key = key;
		rijndael.IV = iv;

		//文字列をバイト型配列に変換する
		byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);

		//対称暗号化オブジェクトの作成
		ICryptoTransform encryptor = rijndael.CreateEncryptor();
		//バイト型配列を暗号化する
		byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
		//お片付け
		encryptor.Dispose();
	
		//バイト型配列を文字列に変換して返す
		return System.Convert.ToBase64String(encBytes);
	}

	//文字列を暗号化する
	public static string EncryptHexString(string sourceString, string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		GenerateKeyFromPassword(password, rijndael.KeySize, out key,
		                        rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をバイト型配列に変換する
		byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform encryptor = rijndael.CreateEncryptor();
		//バイト型配列を暗号化する
		byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
		//お片付け
		encryptor.Dispose();
		
		//バイト型配列を文字列に変換して返す
		return BytesConvert.ToHexString(encBytes);
	}

	//暗号化された文字列を元に戻す
	public static string DecryptString(string sourceString, string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();

		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		// Decryption rebuilds the same key and IV from the password. A wrong password or altered
		// text makes TransformFinalBlock throw.
		GenerateKeyFromPassword(password, rijndael.KeySize, out key,
								rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;

		//文字列をバイト型配列に戻す
		byte[] strBytes
			= System.Convert.FromBase64String(sourceString);

		//対称暗号化オブジェクトの作成
		ICryptoTransform decryptor = rijndael.CreateDecryptor();
		//バイト型配列を復号化する
		//復号化に失敗すると例外CryptographicExceptionが発生
		byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
		//お片付け
		decryptor.Dispose();
	
		//バイト型配列を文字列に戻して返す
		return System.Text.Encoding.UTF8.GetString(decBytes);
	}

	//暗号化された文字列を元に戻す
	public static string DecryptHexString(string sourceString, string password)
	{
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();
		
		//パスワードから共有キーと初期化ベクタを作成
		byte[] key, iv;
		// Same derivation as the Base64 path, so only the text encoding differs between the two
		// decryptors.
		GenerateKeyFromPassword(password, rijndael.KeySize, out key,
		                        rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;
		
		//文字列をバイト型配列に戻す
		byte[] strBytes = BytesConvert.FromHexString(sourceString);
		
		//対称暗号化オブジェクトの作成
		ICryptoTransform decryptor = rijndael.CreateDecryptor();
		//バイト型配列を復号化する
		//復号化に失敗すると例外CryptographicExceptionが発生
		byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
		//お片付け
		decryptor.Dispose();
		
		//バイト型配列を文字列に戻して返す
		return System.Text.Encoding.UTF8.GetString(decBytes);
	}
	//パスワードから共有キーと初期化ベクタを作成する
	//saltを使用してパスワードをハッシュ化する
	private static void GenerateKeyFromPassword(string password, int keySize,
	                                            out byte[] key, int blockSize, out byte[] iv)
	{
		//Saltを決める
		//必ず8バイト以上
		byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
		//Rfc2898DeriveBytesオブジェクトを作成する
		Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, salt);
			
		//反復処理回数を指定する デフォルトで1000回
		rfc.IterationCount = 1000;
		
		//共有キーと初期化ベクタを作成する
		key = rfc.GetBytes(keySize / 8);
		// GetBytes continues one output stream, so the IV is the bytes after the key. Changing the
		// order or sizes changes both and breaks decryption of text already stored.
		iv = rfc.GetBytes(blockSize / 8);
	}
}
