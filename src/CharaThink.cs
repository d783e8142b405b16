/*
 * Finds a unit's path over a hex grid with offset rows using Dijkstra's search. Cells are numbered
 * x + y*width, and a sorted set serves as the priority queue. Each step costs the terrain load, at
 * least 1, or 1 when flying. map, mapw, width and height must be filled in before calling. The
 * callback supplies a 12 by 12 grid of occupied cells around the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CharaThink{
/*
部隊の移動経路を考える（六角形マップ上のダイクストラ法）
*/

	public int[,] map = new int[100,100];		//地形の移動負荷（負は進入不可）
	public bool[,] mapw = new bool[100,100];	//水域
	public int width;
	public int height;

	//隣接6マス（偶数行・奇数行）RandomTerrainのdeven/dodd[1..6]と同じ順
	static int[,] deven = { {0,-1},{1,-1},{1,0},{1,1},{0,1},{-1,0} };
	static int[,] dodd = { {-1,-1},{0,-1},{1,0},{0,1},{-1,1},{-1,0} };

//(x,y)から(dx,dy)への経路を返す。先頭は現在地、たどり着けないなら空。
//f(x-6,y-6)が返す周囲12x12の部隊は目的地以外では障害物とする。
public ArrayList ThinkRoute(int x, int y, int dx, int dy, bool fly, bool water, funcCharaThink f){
	ArrayList route = new ArrayList();
	if( dx < 0 || width <= dx || dy < 0 || height <= dy ){
		return route;
	}
	int[,] col = f(x-6, y-6);
	// Example: (3,2) on a 10-wide map is cell 23.
	int s = x+y*width;
	int g = dx+dy*width;
	int[] cost = new int[width*height];
	int[] from = new int[width*height];
	for(int i=0;i<cost.Length;i++){
		cost[i] = int.MaxValue;
	}
	// Ordered by cost, then index, so equal costs don't collide and Min is always the cheapest
	// open cell.
	SortedSet<(int c, int i)> open = new SortedSet<(int c, int i)>();
	cost[s] = 0;
	open.Add((0, s));
	while( open.Count > 0 ){
		(int c, int i) cur = open.Min;
		open.Remove(cur);
		// The goal's cost is final once it leaves the set. When the start is the goal, the route
		// holds only the current cell.
		if( cur.i == g ) break;
		int cx = cur.i%width;
		int cy = cur.i/width;
		for(int d=0;d<6;d++){
			int nx = cx + (cy%2 == 0 ? deven[d,0] : dodd[d,0]);
			int ny = cy + (cy%2 == 0 ? deven[d,1] : dodd[d,1]);
			if( nx < 0 || width <= nx || ny < 0 || height <= ny ) continue;
			// A negative load blocks every unit, flyers too; water is open only to flying or water
			// units.
			if( map[nx,ny] < 0 || (mapw[nx,ny] && !fly && !water) ) continue;		//進入不可・泳げない水域
			int n = nx+ny*width;
			int ox = nx-x+6;
			int oy = ny-y+6;
			// Only cells inside the 12 by 12 window are checked. The goal is exempt, so a cell
			// held by another unit can still be the target.
			if( n != g && 0 <= ox && ox < 12 && 0 <= oy && oy < 12 && col[ox,oy] != 0 ) continue;	//他の部隊
			// A load of 0 still costs 1, so every step adds at least 1.
			int c = cur.c + (fly ? 1 : Math.Max(map[nx,ny], 1));
			if( c < cost[n] ){
				// Removes the entry under its old cost before adding the new one; for an unvisited
				// cell nothing matches.
				open.Remove((cost[n], n));
				cost[n] = c;
				from[n] = cur.i;
				open.Add((c, n));
			}
		}
	}
	if( cost[g] == int.MaxValue ){
		return route;
	}
	// Walks from back to the start, inserting at the front so the list reads start to goal.
	for(int i=g; i!=s; i=from[i]){
		route.Insert(0, new Pair(i%width, i/width));
	}
	route.Insert(0, new Pair(x, y));
	return route;
}

}
