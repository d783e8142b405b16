/*
 * Generates a grid of CellData from seeded noise. setMAP (or setSize) allocates the cells and
 * sizes the shared PerlinNoise pn, and setRandomSeed sets Seed. createMap then rebuilds the cells
 * and runs MakePerlin for Height and the four vegetation kinds; each stores its noise byte in
 * perlin[kind] and maps it through Threshold to terr or obj. It then forces plain cells, places
 * four bases, scatters spots and varies vegetation by its row neighbours. Each random pass builds
 * its own System.Random derived from Seed, so equal seed, size and thresholds give an equal map.
 * logOutput must be assigned before createMap.
 */
using System;
using System.Collections;

// 天嶺市用ランダムマップ生成
public class RandomTerrain
{
    private int width;
    private int height;

    private int             Seed;
    private MapPara         MAP;
    private CellData[,]     map = null;

    /// <summary>
    /// Rows are the four vegetation kinds in order and columns the four threshold levels. Column 0
    /// holds 0, so the lowest level places nothing. The other values start groups of six (1, 7, 13,
    /// ...), which knotSide later offsets by 1 to 5 without leaving the group.
    /// </summary>
    private byte[,] VEGE = { {0 , 1  , 7  , 13}
                           , {0 , 19 , 25 , 31}
                           , {0 , 37 , 43 , 49}
                           , {0 , 55 , 61 , 67} };

    /// <summary>
    /// InstallAltar walks these 37 offsets in order: the cell itself, then rings of 6, 12 and 18
    /// cells further out. This table serves an even centre row and dodd an odd one, because the
    /// neighbour offsets shift with row parity.
    /// </summary>
    private POS[] deven = {new POS(  0, 0), new POS( 0,-1), new POS( 1,-1), new POS( 1,0), new POS( 1, 1), new POS( 0, 1),
                new POS(-1,  0), new POS(-1,-2), new POS( 0,-2), new POS( 1,-2), new POS( 2,-1), new POS( 2,0),
                new POS( 2,  1), new POS( 1, 2), new POS( 0, 2), new POS(-1, 2), new POS(-1, 1), new POS(-2,0),
                new POS(-1, -1), new POS(-1,-3), new POS( 0,-3), new POS( 1,-3), new POS( 2,-3), new POS( 2,-2),
                new POS( 3, -1), new POS( 3, 0), new POS( 3, 1), new POS( 2, 2), new POS( 2, 3), new POS( 1, 3),
                new POS( 0,  3), new POS(-1, 3), new POS(-2, 2), new POS(-2, 1), new POS(-3, 0), new POS(-2,-1),
                new POS(-2, -2)};

    private POS[] dodd = {new POS(  0,  0), new POS(-1,-1), new POS( 0,-1), new POS( 1, 0), new POS( 0, 1), new POS(-1, 1),
                new POS( -1,  0), new POS(-1,-2), new POS( 0,-2), new POS( 1,-2), new POS( 1,-1), new POS( 2, 0),
                new POS(  1,  1), new POS( 1, 2), new POS( 0, 2), new POS(-1, 2), new POS(-2, 1), new POS(-2, 0),
                new POS( -2, -1), new POS(-2,-3), new POS(-1,-3), new POS( 0,-3), new POS( 1,-3), new POS( 2,-2),
                new POS(  2, -1), new POS( 3, 0), new POS( 2, 1), new POS( 2, 2), new POS( 1, 3), new POS( 0, 3),
                new POS( -1,  3), new POS(-2, 3), new POS(-2, 2), new POS(-3, 1), new POS(-3, 0), new POS(-3,-1),
                new POS( -2, -2)};

    /// <summary>
    /// One generator is reused for every kind; setNoise reconfigures it before each createMap, and
    /// its map is overwritten each time.
    /// </summary>
    PerlinNoise pn = new PerlinNoise();

    public LogOutput logOutput;

    /// <summary>
    /// Ctor 
    /// </summary>
    public RandomTerrain()
    {

    }

    /// <summary>
    /// MAPのサイズ
    /// </summary>
    /// <param name="m"></param>
    public void setMAP(MapPara m)
    {
        // MAP also supplies the thresholds read by Threshold and the bounds used by InstallAltar,
        // so those need this call rather than setSize alone.
        this.MAP = m;

        this.setSize( this.MAP.MapWidth, MAP.MapHeight );
    }

    public void setSize(int w, int h)
    {
        this.width = w;
        this.height = h;

        this.map = new CellData[w,h];
        for( int j=0; j<this.height; j++)
        {
            for (int i = 0; i < this.width; i++)
            {
                this.map[i,j] = new CellData();
            }
        }

        // pn gets the current logOutput reference, so logOutput has to be assigned before this
        // call for it to reach pn.
        this.pn.setSize(w , h );
        this.pn.logOutput = logOutput;

    }

    public CellData[,] getMapCell()
    {
        // Returns the live array, so edits made by the caller change this generator's cells.
        return this.map;
    }

    public void setMapCell( CellData[,] m )
    {
        // The array must be at least width by height for Rethreshold and InstallAltar, and
        // createMap replaces it with a fresh grid.
        this.map = m;
    }

    /// <summary>
    /// ノイズ関数の決定性を担保する
    /// </summary>
    /// <param name="pp"></param>
    public void setNoise( ePNpara pp )
    {
        // 面倒くさいので、地味にノイズ関数は1種のみ Seed値以外を弄ってそれっぽく
        System.Random Rnd = new System.Random( this.Seed );


        // Rnd restarts from Seed on every call, and each vegetation kind discards a different
        // number of values first (Weed 2, Forest 4, Bush 6, Flower 8), so each kind gets its own
        // home offset from one seed.
        switch( pp )
        {
            case ePNpara.Height:
                {
                    // Next(200) gives 0..199, so freqShift lies in -1.00..0.99 and persShift in
                    // -10.00..9.99. setNoise then yields Freq 0.01 to 0.0299 and Pers 0.20 to
                    // 0.3999.
                    float freqShift = ( Rnd.Next(200) - 100 ) / 100.0f;
                    float persShift = ( Rnd.Next(2000) - 1000 ) / 100.0f;

                    // C# evaluates arguments left to right, so x is drawn before y; each lies in
                    // 0..99.
                    this.pn.setHome(Rnd.Next( 100 ),Rnd.Next( 100 ));
                    this.pn.setNoise(  2.0f+freqShift,30.0f+persShift,8);
                }
                break;
            case ePNpara.Weed:
                {
                    // 種類ごとに乱数をずらす
                    Rnd.Next();
                    Rnd.Next();
                    float freqShift = ( Rnd.Next(800) - 400 ) / 100.0f;
                    float persShift = ( Rnd.Next(2000) - 1000 ) / 100.0f;
                    // The drawn shifts are overwritten here, so every vegetation kind uses
                    // setNoise(5, 80, 8), that is Freq 0.05 and Pers 0.8. The two draws still
                    // advance Rnd before the home offset is drawn.
                    freqShift = 0.0f;
                    persShift = 10.0f;

                    this.pn.setHome(Rnd.Next( 100 ),Rnd.Next( 100 ));
                    this.pn.setNoise( 5.0f+freqShift,70.0f+persShift,8);
                }
                break;
            case ePNpara.Forest:
                {
                    // 種類ごとに乱数をずらす
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    float freqShift = ( Rnd.Next(800) - 400 ) / 100.0f;
                    float persShift = ( Rnd.Next(2000) - 1000 ) / 100.0f;
                    freqShift = 0.0f;
                    persShift = 10.0f;
                    this.pn.setHome(Rnd.Next( 100 ),Rnd.Next( 100 ));
                    this.pn.setNoise( 5.0f+freqShift,70.0f+persShift,8);
                }
                break;
            case ePNpara.Bush:
                {
                    // 種類ごとに乱数をずらす
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    float freqShift = ( Rnd.Next(800) - 400 ) / 100.0f;
                    float persShift = ( Rnd.Next(2000) - 1000 ) / 100.0f;
                    freqShift = 0.0f;
                    persShift = 10.0f;
                    this.pn.setHome(Rnd.Next( 100 ),Rnd.Next( 100 ));
                    this.pn.setNoise( 5.0f+freqShift,70.0f+persShift,8);
                }
                break;
            case ePNpara.Flower:
                {
                    // 種類ごとに乱数をずらす
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    Rnd.Next();
                    float freqShift = ( Rnd.Next(800) - 400 ) / 100.0f;
                    float persShift = ( Rnd.Next(2000) - 1000 ) / 100.0f;
                    freqShift = 0.0f;
                    persShift = 10.0f;
                    this.pn.setHome(Rnd.Next( 100 ),Rnd.Next( 100 ));
                    this.pn.setNoise( 5.0f+freqShift,70.0f+persShift,8);
                }
                break;
            default:
                break;
        }
    }

    public void setRandomSeed(int seed)
    {
        // Seed stays 0 until this is called; it must come before createMap, since every pass
        // derives its generator from it.
        this.Seed = seed;
    }

    /// <summary>
    /// マップ作成
    /// </summary>
    public void createMap()
    {
        //マップ形状データ初期化
        this.logOutput.Invoke("W,H ＝ " + this.width + " , " + this.height + "\n");
        // A new grid is allocated here, which discards any cells given to setMapCell or left over
        // from an earlier run.
        map = new CellData[width , height];
        for( int j=0; j<this.height; j++)
        {
            for (int i = 0; i < this.width; i++)
            {
                this.map[i,j] = new CellData();
            }
        }

        //5種類のノイズを作ります
        this.MakePerlin(ePNpara.Height);
        // Height has already run at this point, and it must come first: the vegetation kinds write
        // obj only where the terr band set by Height matches their own.
        this.MakePerlin(ePNpara.Weed  );
        this.MakePerlin(ePNpara.Forest);
        this.MakePerlin(ePNpara.Bush  );
        this.MakePerlin(ePNpara.Flower);

        //平地を強制的に作る
        this.ScatterPlain();

        //拠点データ設置（とりあえず天嶺市で行う）
        this.BuildBase2();

        //設置物データ設置
        this.BuildSpot();

        //中身決め
        this.knotSide();
    }

    private void ScatterPlain()
    {
        System.Random Rnd = new System.Random( this.Seed );
        // The map is cut into dv by dv blocks; with width 100, dv is 12 and grd_w is 8. width must
        // be at least 25, or dv is zero.
        int dv = 3 * (this.width / 25);
        int grd_w = this.width / dv;
        int grd_h = this.height / dv;
        for( int j=0; j<dv; ++j )
        {
            for( int i=0; i<dv; ++i )
            {
                // dx ranges over 1..grd_w-2, so the chosen cell never lies on a block edge; with
                // grd_w 8 that is 1..6.
                int dx = Rnd.Next( grd_w-2 )+1;
                int dy = Rnd.Next( grd_h-2 )+1;

                // terr 6..8 with obj cleared is exactly what BuildBase2, selectBase and
                // SearchAndSet count, so each block gets at least one such cell.
                this.map[i*grd_w+dx,j*grd_h+dy].terr = (byte)( Rnd.Next(3)+6 );
                this.map[i*grd_w+dx,j*grd_h+dy].obj = 0;
                this.logOutput.Invoke( "強制平地配置 = " + (i*grd_w+dx) + ", " + (j*grd_h+dy) + " terr:" +  this.map[i*grd_w+dx,j*grd_h+dy].terr + "\n" );
            }
        }
    }

    /// <summary>
    /// マップを行列に分割しチェックすることで首都を固める（首都Verその2）
    /// </summary>
    private void BuildBase2()
    {
        int dv = 3 * (this.width / 25);
        int grd_w = this.width / dv;
        int grd_h = this.height / dv;

        // Sized dv+1 because x/grd_w reaches dv for leftover columns when width is not a multiple
        // of dv; for width 110, grd_w is 9 and x = 108 falls in block 12.
        int[,] check = new int[dv+1, dv+1];
        bool[,] bad = new bool[dv+1, dv+1];

        // 山地をカウント
        for( int y=0; y<this.height; ++y )
        {
            for( int x=0; x<this.width; ++x )
            {
                // terr/3 == 2 means terr 6..8, and only such cells with no object add to a block's
                // score.
                if( this.map[x,y].terr/3 == 2 && this.map[x,y].obj == 0 )
                {
                    check[x/grd_w,y/grd_h]++;
                }
            }
        }
        // 四隅に置かない
        check[0,0]      += 50;
        check[dv-1,0]   += 50;
        check[0,dv-1]   += 50;
        check[dv-1,dv-1]+= 50;

        for( int j=0; j<dv; ++j )
        {
            string dbg = string.Empty;
            for( int i=0; i<dv; ++i )
            {
                dbg += check[i,j] + " ";
            }
            this.logOutput.Invoke( dbg );
        }

        // Picks four blocks in turn. Only a score above 0 can win, since max starts at 0, and ties
        // keep the first block found in row order. Scores include the 50 added to each corner
        // above and the penalties applied below.
        for( int i=0; i<4; i++ )
        {
            int max_x = -1;
            int max_y = -1;
            int max   = 0;
            for( int j=0; j<dv; ++j )
            {
                for( int k=0; k<dv; ++k )
                {
                    // 他より数値があって、今回選択してない場所
                    if ( max < check[k,j] && bad[k,j] != true )
                    {
                        max_x = k;
                        max_y = j;
                        max   = check[k,j];
                    }
                }
            }

            this.logOutput.Invoke( "首都配置エリア＝ " + max_x + " , " + max_y + "(max= " + max + ")\n" );

            // With j = 0 the loops cover only the chosen block, and with j = 1 its 3x3
            // neighbourhood. The chosen block therefore loses 200 and each in-range neighbour 100,
            // which pushes later picks away from it.
            for( int j=0; j<2; ++j )
            {
                for( int k=-j; k<=j; ++k )
                {
                    for( int l=-j; l<=j; ++l )
                    {
                        if ( 0 <= max_x+l && max_x+l < dv && 0 <= max_y+k && max_y+k < dv )
                        {
                            check[max_x+l,max_y+k] -= 100;
                        }
                    }
                }
            }

            // bad keeps this block out of later rounds even if its score stays the highest.
            bad[max_x,max_y] = true;

            // Base numbers run from 120 to 123, and the rectangle is the chosen block; with grd_w
            // and grd_h 8, block (2,1) covers x 16..23 and y 8..15.
            this.selectBase(120+i,(max_x*grd_w),(max_y*grd_h),(max_x*grd_w)+grd_w,(max_y*grd_h)+grd_h);
        }
    }

    /// <summary>
    /// 首都配置皿
    /// </summary>
    /// <param name="no"></param>
    /// <param name="sx"></param>
    /// <param name="sy"></param>
    /// <param name="dx"></param>
    /// <param name="dy"></param>
    private void selectBase(int no,int sx, int sy, int dx, int dy)
    {
        this.logOutput.Invoke("selectBase : no = " + no + " sx= " + sx + " sy= " + sy + " dx= " + dx + " dy= " + dy + "\n" );

        int x = dx-sx;
        int y = dy-sy;
        // The rectangle is tallied in 5x5 tiles, rounded up, so a width of 8 gives 2 tiles.
        int grd_x = (int)System.Math.Ceiling( x / 5.0d );
        int grd_y = (int)System.Math.Ceiling( y / 5.0d );

        int[,] check = new int[grd_x,grd_y];
        for(int j=0; j<y; ++j )
        {
            for( int i=0; i<x; ++i )
            {
                if( this.map[sx+i,sy+j].terr/3 == 2 && this.map[sx+i,sy+j].obj == 0 )
                {
                    check[i/5,j/5]++;
                }
            }
        }

        int max     = 0;
        int max_x   = -1;
        int max_y   = -1;
        for(int j=0; j<grd_y; ++j )
        {
            for( int i=0; i<grd_x; ++i )
            {
                if ( max < check[i,j] )
                {
                    max_x = i;
                    max_y = j;
                    max   = check[i,j];
                }
            }
        }

        // Only the presence of a counted cell matters here: SearchAndSet receives the whole
        // rectangle, not the tile found above.
        if ( max_x >= 0 )
        {
            this.SearchAndSet(no,sx,sy,dx,dy);
        }
    }

    private void SearchAndSet(int no,int sx, int sy, int dx, int dy)
    {
        this.logOutput.Invoke("SearchAndSet : no = " + no + " sx= " + sx + " sy= " + sy + " dx= " + dx + " dy= " + dy + "\n" );

        // Offsets run from 1 to x, so the rectangle's first and last column and row are never
        // tried; with a width of 8, the column offsets are 1..6 out of 0..7.
        int x = dx-sx-2;
        int y = dy-sy-2;

        // Reseeded from Seed on every call, so rectangles of equal size are searched in the same
        // shuffled order.
        System.Random Rnd = new System.Random( this.Seed );

        ArrayList xset = new ArrayList();
        ArrayList yset = new ArrayList();

        for( int i=0; i<x; i++ )
        {
            xset.Add( i+1 );
        }

        for( int i=0; i<y; i++ )
        {
            yset.Add( i+1 );
        }

        for( int i=0; i<x; i++ )
        {
            int randnum = Rnd.Next( x );
            
            int a = (int)xset[i];
            int b = (int)xset[randnum];

            xset[i] = b;
            xset[randnum] = a;
        }

        for( int i=0; i<y; i++ )
        {
            int randnum = Rnd.Next( y );
            
            int a = (int)yset[i];
            int b = (int)yset[randnum];

            yset[i] = b;
            yset[randnum] = a;
        }

        // Takes the first cell in shuffled order that lies inside the map border and has terr 6..8
        // and no object. If none qualifies, no base is placed for this number.
        for( int iy=0; iy<y; iy++ )
        {
            for( int ix=0; ix<x; ix++ )
            {
                int cx = (int)xset[ix];
                int cy = (int)yset[iy];

                if ( 0 < sx+cx && sx+cx < this.width-1 && 0 < sy+cy && sy+cy < this.height -1 )
                {
                     if ( this.map[sx+cx,sy+cy].terr/3 == 2 && this.map[sx+cx,sy+cy].obj == 0 )
                     {
                            this.logOutput.Invoke( "Base is " + ( sx + cx ) + ", " + ( sy + cy ) + " = " + no + "\n" );
                            this.map[sx+cx,sy+cy].obj = (byte)no;
                            return;
                     }
                }
            }
        }
    }

    /// <summary>
    /// 植生とか配置するよ
    /// </summary>
    private void BuildSpot()
    {
        System.Random Rnd = new System.Random( this.Seed );

        ArrayList check = new ArrayList();

        // 置ける場所探し
        for( int j=0; j<this.height; j++ )
        {
            for( int i=0; i<this.width; i++ )
            {
                // Candidates are band-2 cells or terr 3 whose obj is below 100, so bases numbered
                // 120 and up keep their cell.
                if ( this.map[i,j].terr/3 == 2 ||
                     this.map[i,j].terr == 3 )
                {
                    if ( this.map[i,j].obj < 100 )
                    {
                       check.Add( new Pair( i , j ) );
                    }
                }
            }
        }

        // With 1000 candidates, 5% is 50, so Next(50) adds 0..49 to min(30, 50) and 30 to 79 spots
        // are placed. Below 20 candidates both terms are 0 and no spots are placed.
        int spotsLeft = Rnd.Next( (int)( check.Count * 0.05 ) ) + (int)Math.Min(30,check.Count * 0.05) ;
        while( spotsLeft > 0 && check.Count > 0 )
        {
            int p = Rnd.Next( check.Count );

            Pair pai = (Pair)check[p];

            this.map[pai.x,pai.y].obj = (byte)( 101 + Rnd.Next(5) );
            spotsLeft--;
            // Removing the pick keeps any cell from being chosen twice; each spot gets obj
            // 101..105.
            check.RemoveAt( p );
        }
    }

    /// <summary>
    /// 角っぽくする
    /// </summary>
    private void knotSide()
    {
        System.Random Rnd = new System.Random( this.Seed );

        for( int j=0; j<height; ++j )
        {
           for( int i=0; i<width; ++i )
            {
                bool l = false;
                bool r = false;

                // Only values 1..99 are adjusted; empty cells, and spots or bases at 100 and
                // above, are skipped.
                if ( this.map[i,j].obj == 0 )
                {
                    continue;
                }

                if ( 100 <= this.map[i,j].obj )
                {
                    continue;
                }

                // (obj+5)/6 numbers the group of six, so obj 7..12 is group 2. A map edge counts
                // as a matching neighbour. Each offset keeps a VEGE value inside its group, so
                // cells already adjusted on the left still compare correctly.
                if ( i == 0 || 
                     ( i >  0 &&
                        ( map[i-1,j].obj+5 )/6 == ( map[i,j].obj+5 )/6
                    ) )
                {
                    l = true;
                }
                if ( i == width-1 || 
                     ( i < width-1 &&
                        ( map[i+1,j].obj+5 )/6 == ( map[i,j].obj+5 )/6
                    ) )
                {
                    r = true;
                }

                // Both sides matching adds 2..4, a match on the right only adds 1, a match on the
                // left only adds 5, and no match leaves obj unchanged. For a run of 7s, the left
                // end becomes 8, the right end 12 and the middle 9..11; a lone 7 stays 7.
                if( l == true && r == true )
                {
                    map[i,j].obj += (byte)( Rnd.Next(3) + 2 );
                }
                else if( l == false && r == true )
                {
                    map[i,j].obj += 1;
                }
                else if( l == true && r == false )
                {
                    map[i,j].obj += 5;
                }
            }
        }
    }

    /// <summary>
    /// ノイズマップ作成、閾値の計算
    /// </summary>
    /// <param name="epn"></param>
    private void MakePerlin( ePNpara epn )
    {
        int ind = (int)epn;

        // setNoise must run before createMap so pn samples with this kind's home offset and
        // parameters.
        this.setNoise(epn);
        this.pn.createMap();

        for( int j=0; j<height; j++ )
        {
            for( int i=0; i<width; i++ )
            {
                // getMap returns pn's own array, which the next MakePerlin overwrites, so the
                // bytes are copied into each cell's perlin slot for this kind.
                this.map[i,j].perlin[ind] = this.pn.getMap()[i,j];
            }
        }
        this.Threshold(epn);
    }

    public void Rethreshold( ePNpara epn )
    {
        for( int j=0; j<height; ++j )
        {
            for( int i=0; i<width; ++i )
            {
                // Clears every obj, including bases, spots and other kinds' vegetation, but leaves
                // terr; only the given kind is then reapplied.
                map[i,j].obj  = 0;
            }
        }

        this.Threshold(epn);
    }

    public void Threshold( ePNpara epn)
    {
        int ind = (int)epn;

        // Seeded with Seed plus the kind's index, so repeated calls give the same terr variants
        // for the same noise. Only Height draws from it.
        System.Random Rnd = new System.Random( this.Seed + ind);

        for( int j=0; j<height; j++ )
        {
            for( int i=0; i<width; i++ )
            {
                // Levels are tested in order against thld[ind,0], [ind,1] and [ind,2], so the
                // thresholds are expected to rise. With 64, 128 and 192, a byte of 150 falls in
                // level 2.
                if ( this.map[i,j].perlin[ind] < this.MAP.thld[ind,0] )
                {
                    switch( epn )
                    {
                        case ePNpara.Height:
                            // Height level L sets terr to 3L plus 0..2, so terr/3 recovers the
                            // level: level 0 gives 0..2 and level 3 gives 9..11.
                            map[i,j].terr = (byte)(Rnd.Next(3) + 0 );
                            break;
                        case ePNpara.Weed:
                            // Each vegetation kind writes only on its own terr band (Weed 0,
                            // Forest 1, Bush 2, Flower 3) and only where obj is still 0, using row
                            // ind-1 of VEGE at this level.
                            if ( map[i,j].terr/3 == 0 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,0];
                            }
                            break;
                        case ePNpara.Forest:
                            if ( map[i,j].terr/3 == 1 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,0];
                            }
                            break;
                        case ePNpara.Bush:
                            if ( map[i,j].terr/3 == 2 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,0];
                            }
                            break;
                        case ePNpara.Flower:
                            if ( map[i,j].terr/3 == 3 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,0];
                            }
                            break;
                        default:
                            break;
                    }
                    continue;
                }
                if ( this.map[i,j].perlin[ind] < this.MAP.thld[ind,1] )
                {
                    switch( epn )
                    {
                        case ePNpara.Height:
                            map[i,j].terr = (byte)(Rnd.Next(3) + 3 );
                            break;
                        case ePNpara.Weed:
                            if ( map[i,j].terr/3 == 0 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,1];
                            }
                            break;
                        case ePNpara.Forest:
                            if ( map[i,j].terr/3 == 1 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,1];
                            }
                            break;
                        case ePNpara.Bush:
                            if ( map[i,j].terr/3 == 2 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,1];
                            }
                            break;
                        case ePNpara.Flower:
                            if ( map[i,j].terr/3 == 3 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,1];
                            }
                            break;
                        default:
                            break;
                    }
                    continue;
                }
                if ( this.map[i,j].perlin[ind] < this.MAP.thld[ind,2] )
                {
                    switch( epn )
                    {
                        case ePNpara.Height:
                            map[i,j].terr = (byte)(Rnd.Next(3) + 6 );
                            break;
                        case ePNpara.Weed:
                            if ( map[i,j].terr/3 == 0 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,2];
                            }
                            break;
                        case ePNpara.Forest:
                            if ( map[i,j].terr/3 == 1 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,2];
                            }
                            break;
                        case ePNpara.Bush:
                            if ( map[i,j].terr/3 == 2 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,2];
                            }
                            break;
                        case ePNpara.Flower:
                            if ( map[i,j].terr/3 == 3 && map[i,j].obj == 0 )
                            {
                                map[i,j].obj   = VEGE[ind-1,2];
                            }
                            break;
                        default:
                            break;
                    }
                    continue;
                }
                switch( epn )
                {
                    case ePNpara.Height:
                        map[i,j].terr = (byte)(Rnd.Next(3) + 9 );
                        break;
                    case ePNpara.Weed:
                        if ( map[i,j].terr/3 == 0 && map[i,j].obj == 0 )
                        {
                                map[i,j].obj   = VEGE[ind-1,3];
                        }
                        break;
                    case ePNpara.Forest:
                        if ( map[i,j].terr/3 == 1 && map[i,j].obj == 0 )
                        {
                            map[i,j].obj   = VEGE[ind-1,3];
                        }
                        break;
                    case ePNpara.Bush:
                        if ( map[i,j].terr/3 == 2 && map[i,j].obj == 0 )
                        {
                            map[i,j].obj   = VEGE[ind-1,3];
                        }
                        break;
                    case ePNpara.Flower:
                        if ( map[i,j].terr/3 == 3 && map[i,j].obj == 0 )
                        {
                            map[i,j].obj   = VEGE[ind-1,3];
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 指定エリアにアルターを建てる
    /// </summary>
    /// <param name="no"></param>
    /// <param name="n"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void InstallAltar( int no , int n , int x , int y )
    {
        // Seeded from Seed/2 on each call. rnd is drawn only for cells that pass the bounds and
        // obj checks, so which cells convert depends on the map's contents.
        System.Random rnd = new System.Random( this.Seed / 2 );
        int c = 0;
        // A count of 0 or less converts nothing.
        while( n > 0 )
        {
            // At most 37 offsets are tried, so fewer than n cells may convert.
            if ( c >= this.deven.Length )
            {
                break;
            }

            // The offset table is chosen by the parity of the centre row y, not of ty.
            int tx = x + ( y % 2 == 0 ? this.deven[c].x : this.dodd[c].x );
            int ty = y + ( y % 2 == 0 ? this.deven[c].y : this.dodd[c].y );

            // Bounds come from MAP, so setMAP must have run.
            if ( 0 <= tx && tx < this.MAP.MapWidth &&
                 0 <= ty && ty < this.MAP.MapHeight )
            {
                CellData cd = this.map[tx,ty];

                // Cells with obj 106 or above, such as bases, are kept. Other cells convert with a
                // one-in-six chance to terr 6..8 and obj no.
                if ( cd.obj < 106 && rnd.Next( 6 ) == 0 )
                {
                    cd.terr = (byte)( rnd.Next(3)+6 );
                    cd.obj = (byte)no;
                    n--;
                    if ( n == 0 )
                    {
                        break;

                    }
                }
            }
            c++;
        }
    }
}
