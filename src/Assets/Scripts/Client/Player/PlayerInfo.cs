/*
 * Holds sixteen integer player values, each inside its own FactorizeNum, and exposes them as
 * properties backed by slots 0 to 15. init must run before any property, save or load, because
 * para starts with null entries. CLEARFLAG0, 1 and 2 serve as bit sets in which number n uses bit
 * n-1. save and load move each slot's encrypted text through PlayerSaveData.sPlayerInfo in slot
 * order.
 */
using UnityEngine;

public class PlayerInfo {
	private FactorizeNum[]  para = new FactorizeNum[16];

	public PlayerInfo() {
	}

	public int CP {
		get {
			return para[0].getValue();
		}
		set {
			para[0].setValue( value );
		}
	}
	public int MP {
		get { return para[1].getValue();  }
		set { para[1].setValue( value );  }
	}
	public int TP {
		get { return para[2].getValue(); }
		set { para[2].setValue( value ); }
	}
	public int SP {
		get { return para[3].getValue(); }
		set { para[3].setValue( value ); }
	}
	public int TUE {
		get { return para[4].getValue(); }
		set { para[4].setValue( value ); }
	}
	public int WED {
		get { return para[5].getValue(); }
		set { para[5].setValue( value ); }
	}
	public int THI {
		get { return para[6].getValue(); }
		set { para[6].setValue( value ); }
	}
	public int FRI {
		get { return para[7].getValue(); }
		set { para[7].setValue( value ); }
	}
	public int SAT {
		get { return para[8].getValue(); }
		set { para[8].setValue( value ); }
	}
	public int GOLD {
		get { return para[9].getValue(); }
		set { para[9].setValue( value ); }
	}
	public int SILVER {
		get { return para[10].getValue(); }
		set { para[10].setValue( value ); }
	}
	public int BRONSE {
		get { return para[11].getValue(); }
		set { para[11].setValue( value ); }
	}
	public int CLEARFLAG0 {
		get { return para[12].getValue(); }
		set { para[12].setValue( value ); }
	}
	public int CLEARFLAG1 {
		get { return para[13].getValue(); }
		set { para[13].setValue( value ); }
	}
	public int CLEARFLAG2 {
		get { return para[14].getValue(); }
		set { para[14].setValue( value ); }
	}
	public int CARDNUM {
		get { return para[15].getValue(); }
		set { para[15].setValue( value ); }
	}

	public void init() {
		for( int i=0; i<16; i++ ) {
			para[i] = new FactorizeNum();
		}
	}

	public void setMapOpen( int n )
	{
		if ( n < 1 )
		{
			return;
		}

		// n = 3 sets bit 2 (value 4), so a CLEARFLAG1 of 1 becomes 5.
		int temp = CLEARFLAG1;

		// とりあえずの競合を加味していない
		CLEARFLAG1 = CLEARFLAG1 | (1 << (n-1) ); 

        Debug.Log( "set CLEARFLAG1 n= " + n + " 前 " + temp + " 後 " + CLEARFLAG1 );
	}

	public bool getMapOpen( int n )
	{
        Debug.Log( "get CLEARFLAG1 n= " + n + " CLEARFLAG1 " + CLEARFLAG1 );

        // Any n below 1 counts as open.
        if ( n < 1 )
		{
			return true;
		}

		if ( ( CLEARFLAG1 & ( 1 << (n-1) ) ) != 0 )
		{
			return true;
		}
		return false;
	}

	public void setMapClear( int n )
	{
		if ( n < 1 )
		{
			return;
		}

		int temp = CLEARFLAG2;

		// とりあえずの競合を加味していない
		CLEARFLAG2 = CLEARFLAG2 | (1 << (n-1) ); 

        Debug.Log( "set CLEARFLAG2 n= " + n + " 前 " + temp + " 後 " + CLEARFLAG2 );
	}

	public bool getMapClear( int n )
	{
        Debug.Log( "get CLEARFLAG2 n= " + n + " CLEARFLAG2 " + CLEARFLAG2 );
        if ( n < 1 )
		{
			return true;
		}

		if ( ( CLEARFLAG2 & ( 1 << (n-1) ) ) != 0 )
		{
			return true;
		}
		return false;
	}

	public void setCampaignOpen(int n)
	{
		int temp = CLEARFLAG0;

		// とりあえずの競合を加味していない
		CLEARFLAG0 = CLEARFLAG0 | ( 1 << (n-1) ); 

        Debug.Log( "set CLEARFLAG0 n= " + n + " 前 " + temp + " 後 " + CLEARFLAG0 );
	}

	public int getLatestMap()
	{
		int ret = 0;
		// Returns the highest set bit of CLEARFLAG1, which is n-1 for the highest opened map: a
		// value of 5 (bits 0 and 2) gives 2. The result is 0 both when no bit is set and when only
		// bit 0 is.
		for ( int i=0; i<32; i++)
		{
			if ( ( CLEARFLAG1 & ( 1 << i) ) != 0 )
			{
				ret = i;
			}
		}
		return ret;
	}

    public void save(ref PlayerSaveData psd , string key)
	{
		for( int i=0; i<16; i++ )
		{
			// Appends rather than overwrites, so sPlayerInfo should start empty for load's indices
			// 0..15 to line up.
			psd.sPlayerInfo.Add( para[i].saveValue(key) );
		}
	}

    public void load(PlayerSaveData psd , string key)
	{
		for( int i=0; i<16; i++ )
		{
			// Each value is decoded and re-split with this instance's own coefficients, so init
			// must have run first.
			para[i].loadValue( (string)psd.sPlayerInfo[i] , key );
		}
	}
}
