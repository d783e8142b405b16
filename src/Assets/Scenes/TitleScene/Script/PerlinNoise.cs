/*
 * Fills a width-by-height byte map with value noise. setSize allocates the map, setHome offsets
 * where sampling starts, setNoise stores frequency and persistence, and createMap samples each
 * cell through PerlinNoise_2D. PerlinNoise_2D sums octaves of InterpolatedNoise, which blends
 * SmoothNoise at the four surrounding integer points. SmoothNoise averages the hash-based Noise
 * over a 3x3 neighbourhood. createMap writes into the array from setSize and reads the other
 * settings as they currently stand.
 */
using System;

// Perlinノイズ
class PerlinNoise
{
    private int width;
    private int height;

    private float Freq;
    private float Pers;
    private int   Oct;

    private byte[,] map = null;

    private int hx;
    private int hy;

    public LogOutput logOutput;

    /// <summary>
    /// Ctor 
    /// </summary>
    public PerlinNoise()
    {

    }

    /// <summary>
    /// ノイズのホームポジションを設定
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void setHome( int x, int y )
    {
        this.hx = x;
        this.hy = y;
    }

    /// <summary>
    /// マップのサイズ設定
    /// </summary>
    /// <param name="w"></param>
    /// <param name="h"></param>
    public void setSize( int w, int h )
    {
        this.width = w;
        this.height = h;

        this.map = new byte[w,h];
    }

    /// <summary>
    /// ノイズパラメータ設定
    /// </summary>
    /// <param name="freq"></param>
    /// <param name="pers"></param>
    /// <param name="oct"></param>
    public void setNoise( float freq, float pers, int oct )
    {
        // freq and pers are given as percentages, so setNoise(2, 30, 8) stores Freq 0.02 and Pers
        // 0.3.
        this.Freq = freq * 0.01f;
        this.Pers = pers * 0.01f;
        this.Oct  = oct;
    }

    public byte[,] getMap()
    {
        return this.map;
    }
   /// <summary>
   /// マップ作成
   /// </summary>
    public void createMap()
    {


        for( int j=0; j<this.height; j++ )
        {
            for( int i=0; i<this.width; i++ )
            {
                // ノイズマップ作成
                double d = PerlinNoise_2D( i + this.hx,j + this.hy,this.Freq,this.Pers,this.Oct);

                // Centres the noise on 0.5, clamps it to 0..1 and scales it to a byte, so d = -0.2
                // becomes 0.3 and then 76.
                d += 0.5d;
                if ( d < 0 ) { d = 0; }
                if ( d > 1 ) { d = 1; }
                this.map[i,j] = (byte)( d * 255 );
             }
        }
    }

    /// <summary>
    /// ノイズ生成
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="frequency"></param>
    /// <param name="persistence"></param>
    /// <param name="octave"></param>
    /// <returns></returns>
    double PerlinNoise_2D(float x, float y, float frequency, float persistence, int octave)
    {
        double  total = 0.0;
        int     n=0;
        float freq  = frequency;
        float pers  = persistence;

        for ( n=0; n<octave; n++ )
        {
            // Each octave doubles the frequency and multiplies the weight by persistence, and the
            // first weight is persistence itself, so for 0.3 the weights run 0.3, 0.09, 0.027.
            total = total + InterpolatedNoise( x * freq, y * freq ) * pers;
            freq *= 2.0f;
            pers *= persistence;
        }

        return( total );
    }

    /// <summary>
    /// 補完さにくをくれる
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    double InterpolatedNoise( float x, float y )
    {
        int     integer_X, integer_Y;
        int     integer_X_p1, integer_Y_p1;
        float  fractional_X, fractional_Y;
        double v1, v2, v3, v4;
        double i1, i2;

        // The cast truncates toward zero, so x = 2.7 gives cell 2 with fraction 0.7 and is blended
        // between cells 2 and 3.
        integer_X = (int)x;
        fractional_X = x - integer_X;

        integer_Y = (int)y;
        fractional_Y = y - integer_Y;

        v1 = SmoothNoise( integer_X,     integer_Y);
        v2 = SmoothNoise( integer_X + 1, integer_Y);
        v3 = SmoothNoise( integer_X,     integer_Y + 1);
        v4 = SmoothNoise( integer_X + 1, integer_Y + 1);

        i1 = Interpolate( v1 , v2 , fractional_X );
        i2 = Interpolate( v3 , v4 , fractional_X );

        return( Interpolate( i1 , i2 , fractional_Y ) );
    }

    /// <summary>
    /// 補完
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    double Linear_Interpolate( double a, double b, double x)
    {
        // x = 0 gives a, x = 1 gives b, and x = 0.25 gives 0.75a + 0.25b.
        return(  a*(1-x) + b*x  );
    }

    double Interpolate( double a, double b, double x)
    {
        return( Linear_Interpolate(a,b,x) );
    }

    /// <summary>
    /// 滑らか感を出す
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    double SmoothNoise(float x, float y)
    {
        double corners, sides, center;

        // Each corner weighs 1/16, each side 1/8 and the centre 1/4; these sum to 1, so the result
        // stays within Noise's range.
        corners = (Noise( (int)x - 1, (int)y-1 ) + Noise( (int)x+1, (int)y-1) + Noise( (int)x-1, (int)y+1) + Noise( (int)x+1, (int)y+1))/16;
        sides = (Noise( (int)x-1, (int)y ) + Noise( (int)x+1,  (int)y) +
                Noise( (int)x-0, (int)y-1) + Noise( (int)x,  (int)y+1))/8;
        center = Noise( (int)x-0, (int)y )/4;
        return(corners + sides + center);
    }

    /// <summary>
    /// 基本ノイズ（乱数ベース）
    /// </summary>
    double Noise( int x, int y )
    {
        double nret;
        // Hashes the integer point and masks the product to 31 bits so it is non-negative.
        // Dividing by 2^30 gives 0 up to about 2, and 1 minus that lies within -1 to 1. The same
        // point always yields the same value.
        long    tempX = (x + y * 57);
        long    temp2 = ((tempX << 13 ) ^ tempX);
        long    temp3 = (temp2 * (temp2 * temp2 * 15731 + 789221) + 1376312589) & (Int32.MaxValue);

        nret = temp3 / 1073741824.0;

        return( 1.0 - nret );
    }
}
