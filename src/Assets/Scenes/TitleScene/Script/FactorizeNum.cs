/*
 * Keeps an integer as parts x, y, z, w over random coefficients a > b > c, so getValue rebuilds it
 * and saveValue and loadValue carry it as encrypted text.
 */
using System;

public class FactorizeNum {
	/**	係数	*/
	private int a;
	private int b;
	private int c;
	/**	変数	*/
	private int x;
	private int y;
	private int z;
	private int w;

	public FactorizeNum() {
		// ランダムで係数を設定
		a = UnityEngine.Random.Range( 50 , 100 );
		b = UnityEngine.Random.Range( 25 , a );
		c = UnityEngine.Random.Range(  1 , b );
	}
	public int getValue() {
		return x*a + y*b + z*c + w;
	}
	public void setValue(int value) {
		// With a=60, b=30, c=7, the value 200 splits into x=3, y=0, z=2, w=6, and 3*60 + 0*30 +
		// 2*7 + 6 gives back 200.
		x = value / a;
		value %= a;
		y = value / b;
		value %= b;
		z = value / c;
		w = value % c;
	}
	public string saveValue(string key) {
		return Encrypt.EncryptString( getValue().ToString() , key );
	}
	public void loadValue( string code , string key ) {
		string num = Encrypt.DecryptString( code , key );
		setValue( int.Parse(num) );
	}
}
