/*
 * Plans orders for one camp's units on a map split into 5×5-cell blocks. StrategicThink calls
 * evalInvade, which rebuilds the per-block threat and own-building tables and their averages;
 * nearly every other method reads these tables, so it has to run first. AreaThinkForThisButai
 * gives a unit a Dest label from its HP, its MP and the local threat. IndvisualThink then acts on
 * that label, choosing between developing, building, summoning, researching, invading and
 * returning. The chosen orders are written into the unit's DX, DY, Dest and STAT, or carried out
 * through gmMAP calls. CheckEmergency recalls units to the capital, and the search helpers scan
 * gmMAP.build and the row-major cell list for targets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CampThink{
/*
敵城を発見した場合、一定数のユニットを移動させる
味方城の戦力を判断し、援軍を派遣する
付近の敵城を攻撃する
自分が特定個体なら、遠征ポイントに移動する
アルタールの置き場所を考える
*/

	private TOHORATEGY	tohorategy;
	private GM_MAP		gmMAP;
	/// <summary>
	/// Number of blocks along each axis, found by integer division of the map size by the block
	/// size.
	/// </summary>
	private int mpWidth;
	private int mpHeight;
	/// <summary>
	/// Camp numbers start at 1: the camp list is read at campNo-1, and owner value 0 means no camp.
	/// </summary>
	private int campNo;
	private int[,] pspotMap;
	/// <summary>
	/// Per-block score that rises with enemy attack and enemy buildings and falls with own attack;
	/// it stays null until evalInvade runs.
	/// </summary>
	private int[,] threatMap;
	/// <summary>
	/// Integer mean of the non-zero threatMap blocks, the threshold that isSafeArea compares
	/// against.
	/// </summary>
	private int ThreatAve;
	private float DevelopAve;
	/// <summary>
	/// Per-block counts of this camp's buildings, in five slots chosen through chkbit from the
	/// building's bldCap.
	/// </summary>
	private int[,,] buildMap;
	/// <summary>
	/// A 5×5 grid of regions, each mpWidth by mpHeight cells, holding counts of visible cells; it
	/// keeps its values between calls.
	/// </summary>
	private int[,] unexplMap;

	/// <summary>
	/// Number of nested rings of danger drawn around an enemy base, in blocks.
	/// </summary>
	private int thlALTARDIST = 5;

	/// <summary>
	/// Block size in cells; cell (x,y) belongs to block (x/stWidth, y/stHeight).
	/// </summary>
	private int stWidth = 5;
	private int stHeight = 5;

	//内政操作用のビット管理
	int[] chkbit = new int[] {
		0,0,1,0,2,0,0,0,3,
		0,0,0,0,0,0,0,4
	};
	byte[] bit2num = new byte[]{ 0x00,0x01,0x02,0x04,0x08,0x10,0x20,0x40,0x80 };

	public ArrayList butaiList;
	public ArrayList posCapital;

/// <summary>
/// Makes unexplMap stWidth by stHeight because the region grid has MapWidth/mpWidth regions per
/// row, which is stWidth when the map size divides evenly.
/// </summary>
public CampThink(GM_MAP map, int campno){
	gmMAP	= map;
	tohorategy	= gmMAP.tohorategy;
	mpWidth = map.MAP.MapWidth/stWidth;
	mpHeight = map.MAP.MapHeight/stHeight;
	unexplMap = new int[stWidth,stHeight];
	campNo = campno;
}


//ログ出力用
public void DebugLog(string s){
}

//侵攻思考 入力：ユニット情報、祭壇情報 出力：進攻優先の前線部隊
private void evalInvade(int campNo){
	//スコア表初期化
	threatMap = new int[mpWidth,mpHeight];
	// Both tables are rebuilt from zero on each call, so nothing carries over from the previous
	// evaluation.
	buildMap = new int[mpWidth,mpHeight,5];
	//部隊情報から評価
	foreach( ButaiInfo b in tohorategy.gi.butai){
		// Attack is divided by 10 with integer division, so a unit with Atk 55 shifts its block by
		// 5 and any unit under 10 has no effect.
		if( b.CampNo != campNo ){
			//敵対兵はマイナス
			threatMap[b.X/stWidth,b.Y/stHeight] += b.Atk(-1)/10;
		}
		else{
			//味方兵はプラス
			threatMap[b.X/stWidth,b.Y/stHeight] -= b.Atk(-1)/10;
		}
	}
	//建築物情報から評価
	foreach( CellInfo c in gmMAP.build){
		// Cells are stored row-major: index = X + Y*MapWidth. Every map lookup in this class uses
		// this form.
		int btype = tohorategy.gi.map[c.X+c.Y*gmMAP.MAP.MapWidth].Obj;
		int x = c.X/stWidth;
		int y = c.Y/stHeight;
		if( (int)eBuild.ALTAR <= btype && btype < (int)eBuild.COLOR ){
			//建築物は
			BuildInfo bsec = gmMAP.BuildData( btype+(int)eBuild.MAX_TERRAIN );
			// Ocp > 0 leaves unowned buildings out of the threat score.
			if( c.Ocp != campNo && c.Ocp > 0){
				//敵対建築物ならマイナス
				threatMap[x,y] 	+= bsec.HP/10;
			}
			// chkbit turns bldCap bit values 1, 2, 4, 8 and 16 into slots 0 to 4. A value of 0, or
			// any other value up to 16, falls into slot 0.
			if( c.Ocp == campNo ){
				//味方建築物なら、内政マップ作成
				buildMap[x,y,chkbit[(int)bsec.bldCap]] ++;
			}
		}
		if( (int)eBuild.SPOT <= btype && btype < (int)eBuild.ALTAR){
			//アルトォール可動物は、コスト分プラス
			threatMap[x,y]	+= 10;
		}
		// Ocp != campNo also matches unowned bases (Ocp 0), so they are marked as dangerous too.
		if( (int)eBuild.BASE <= btype && btype < (int)eBuild.BUILD && c.Ocp != campNo){
			//敵対祭壇なら、一定距離まで危険マークを付ける
			for(int i=0;i<thlALTARDIST;i++){
				for(int j=-i;j<=i;j++){
					for(int k=-i;k<=i;k++){
						if( 0 <= x+k && x+k < mpWidth && 0 <= y+j && y+j < mpHeight){
							threatMap[x+k,y+j] += 100-10*i;
						}
					}
				}
			}
		}
	}
	//攻撃すべき場所、確保すべき場所をスコアで計算して返す
	//スコアエリアから、今後のアクションを評価する
	int cnt = 0;
	ThreatAve = 0;
	DevelopAve = 0;
	for(int j=0;j<mpHeight;j++){
		for(int i=0;i<mpWidth;i++){
			// Blocks whose enemy and own scores cancel to exactly 0 are left out of both averages.
			if( threatMap[i,j] != 0 ){
				cnt++;
				ThreatAve += threatMap[i,j];
				DevelopAve += buildMap[i,j,0] + buildMap[i,j,1] + buildMap[i,j,2] + buildMap[i,j,3] + buildMap[i,j,4];
			}
		}
	}
	// Integer mean, for example three blocks scoring 10, 20 and 35 give 65/3 = 21. DevelopAve is a
	// float and keeps its fraction.
	ThreatAve = ( cnt == 0 ? 0 : ThreatAve / cnt);
	DevelopAve = ( cnt == 0 ? 0 : DevelopAve / cnt);
}

public void setParam(){
}

/// <summary>
/// Parks every unit of this camp on its current cell with Dest "#NONE", which makes
/// AreaThinkForThisButai hand out a fresh order next time.
/// </summary>
private void ClearCommandAll(CampInfo ci){
	//部隊の命令をすべて無くす。
	foreach( ButaiInfo b in tohorategy.gi.butai){
		if(b.CampNo == campNo ){
			b.DX	= b.X;
			b.DY	= b.Y;
			b.Dest	= "#NONE";
		}
	}
}

//戦略思考
public void StrategicThink(){
	//侵攻スコア取得
	evalInvade(campNo);
}

//内政攻略判定　入力：スコアマップ GM_MAPから自勢力、敵キャラ情報を得る。x,yはブロック位置。- 命令下達の処理
private bool isInner(int x, int y, int rx, int ry){
	//ユニットがエリアの範囲内的な・・・
	if( rx*stWidth <= x && x < (rx+1)*stWidth && ry*stHeight <= y  && y < (ry+1)*stHeight){
		return true;
	}
	return false;
}
/// <summary>
/// x and y are block coordinates, not cell coordinates; the method checks every unit in the game
/// against that block.
/// </summary>
public void AreaThink(int x,int y){
//攻め思考
	//城セル（x,y)の範囲内の敵味方キャラのリストを取得する

	foreach(ButaiInfo bi in tohorategy.gi.butai){
		if( bi.CampNo 	== campNo && isInner( bi.X, bi.Y, x, y )){
			AreaThinkForThisButai(bi);
		}
	}
}

// 侵攻時の命令付与
public void AreaThinkForThisButai(ButaiInfo bi){
	//個別の部隊について以下の処理を行う

	int lcl_scr = threatMap[bi.X/stWidth,bi.Y/stHeight];

	//緊急処理
	if( bi.HP < bi.getMaxHP()/3 || bi.MP < bi.getMaxMP()/3){
		// Fires when HP or MP is under a third of its maximum, using integer division: a maximum
		// of 100 gives a limit of 33, so 32 triggers and 33 does not. This check comes before the
		// existing-order check, so it overrides any order already given.
		DebugLog("[COMTHINK] 帰還命令 "+bi.ID);
		//HPが危険水位なら帰還命令
		bi.Dest = "#RETURNBASE";
	}
	else if( bi.Dest == "#NONE" || bi.Dest == null){
		// Needs threatMap to have been built by evalInvade. A positive score means enemies
		// outweigh this camp in the unit's block.
		if(lcl_scr > 0){
			//エリアが侵略対象なら待機

			DebugLog("[COMTHINK] 待機命令 "+bi.ID);
			bi.Dest = "#IDLE";
			bi.DX = bi.X;
			bi.DY = bi.Y;
			lcl_scr -= bi.Atk(-1);
		}
		else{
			//残りは特定個体なら外征出陣
			DebugLog("[COMTHINK] 進攻命令 "+bi.ID);
			//ここで移動先を決定する
			bi.DX = bi.X;
			bi.DY = bi.Y;
			// Only the label is set here; the actual destination is chosen later, when
			// IndvisualThink handles "#INVADE" through ThinkInvade.
			bi.Dest = "#INVADE";//マップ未完成部ので敵祭壇の目的地設定用ラベル
		}
	}
	
}

/// <summary>
/// Returns the candidate even when it is invalid, leaving the unit's orders unchanged; callers test
/// isValid on the result.
/// </summary>
CellInfo MoveAltarCandidate(ButaiInfo bi){
//与えられた部隊の動ける座標を返す。
	CellInfo res = SearchBuildCandidate(bi.X/stWidth, bi.Y/stHeight);
	if(res.isValid()){
		bi.DX = res.X;
		bi.DY = res.Y;
		bi.Dest = eCommandBtn.Build.ToString();
		bi.setSTAT(eSTAT.BUILDING);
	}
	DebugLog("[COMTHINK] 建設候補地へ移動 "+bi.ID+" cell "+res.X+","+res.Y+" "+bi.Dest );
	return res;
}

/// <summary>
/// Same pattern as MoveAltarCandidate, but it targets the nearest free altar of the unit's own camp
/// and labels the move "#MOVING".
/// </summary>
CellInfo MoveNearestAltar(ButaiInfo bi){
//近くの祭壇へ移動する
	CellInfo res = searchNearestAltar(bi.X, bi.Y, bi.CampNo);
	if(res.isValid()){
		bi.DX = res.X;
		bi.DY = res.Y;
		bi.Dest = "#MOVING";
	}
	DebugLog("[COMTHINK] 近くの祭壇へ移動 "+bi.ID+" cell "+res.X+","+res.Y);
	return res;
}

/// <summary>
/// Example: with DevelopAve 3.5, a block holding 3 own buildings counts as undeveloped and one
/// holding 4 does not.
/// </summary>
bool isUndevelop(int i, int j){
//入力された建築位置が発展途上であるか
	return DevelopAve > buildMap[i,j,0]+buildMap[i,j,1]+buildMap[i,j,2]+buildMap[i,j,3]+buildMap[i,j,4];
}
/// <summary>
/// A block is safe only when it and each in-map neighbour in the four directions score strictly
/// below ThreatAve. Example: with ThreatAve 50, a block scoring 20 next to a neighbour scoring 60
/// is unsafe.
/// </summary>
bool isSafeArea(int x, int y){
//入力された建築位置が安全であるか
	bool res = ThreatAve > threatMap[x,y];
	if( 0 < x ) res &= ThreatAve > threatMap[x-1,y];
	if( x < mpWidth-1) res &= ThreatAve > threatMap[x+1,y];
	if( 0 < y ) res &= ThreatAve > threatMap[x,y-1];
	if( y < mpHeight-1) res &= ThreatAve > threatMap[x,y+1];
	return res;
}

/// <summary>
/// Same-camp units in the block are listed in the order of the global unit list. The first (number
/// of other units + 1) of them count as defenders. For example, with 2 others in the block, the
/// first 3 own units are defenders; with none, only the first one is.
/// </summary>
bool isDefender(int ax, int ay, ButaiInfo bi){
//安全な場合でも、守備としてここに配置されているか

	bool res = false;
	ArrayList ms = new ArrayList();
	ArrayList ds = new ArrayList();
	foreach(ButaiInfo buta in tohorategy.gi.butai){
		if(isInner(buta.X,buta.Y,ax,ay)){
			if(buta.CampNo == bi.CampNo){
				ms.Add(buta);
			}
			else{
				ds.Add(buta);
			}
		}
	}
	for(int i=0;i<ms.Count;i++){
		if(ms[i] == bi){
			res = i < ds.Count+1;
			break;
		}
	}

	return res;
}


/// <summary>
/// Picks a cell just outside block (ax,ay) on the given side, keeping the unit's row or column: two
/// cells left of the left edge, or the second cell past the right, top or bottom edge.
/// </summary>
CellInfo MoveNeighbour(int x,int y, int ax, int ay, eDir dir){
//該当セルの隣のセルでかつ目的地へ向かう際のセルへ移動する
//ディレクトリは 左、右、上、下で UrategyAIで定義した値を使います。
	CellInfo res = new CellInfo();
	if( dir == eDir.Left ){
		res = tohorategy.gi.map[(ax*stWidth-2)+y*gmMAP.MAP.MapWidth];
	}
	if( dir == eDir.Right ){
		res = tohorategy.gi.map[((ax+1)*stWidth+1)+y*gmMAP.MAP.MapWidth];
	}
	if( dir == eDir.Top ){
		res = tohorategy.gi.map[x+((ay*stHeight)-2)*gmMAP.MAP.MapWidth];
	}
	if( dir == eDir.Bottom){
		res = tohorategy.gi.map[(x)+((ay+1)*stHeight+1)*gmMAP.MAP.MapWidth];
	}

	// An occupied or blocked target is replaced by a default CellInfo, which gotoCell receives as
	// is.
	if( !res.isEnableToEnter() ){
		res = new CellInfo();
	}
	return res;
}

/// <summary>
/// Decides a home-area task and returns whether an order was given. The safe-area branch covers
/// unique units, which develop, build, summon or hold rites, and defenders, which move to an altar.
/// If nothing was ordered there, a unique unit heads for the next development area, and every unit
/// that is still without an order falls back to ThinkInvade.
/// </summary>
bool ThinkIdle(ButaiInfo bi){
//内地思考
	bool res = false;

	int ax = bi.X/stWidth;
	int ay = bi.Y/stHeight;
	CellInfo ci = tohorategy.gi.map[bi.X+bi.Y*gmMAP.MAP.MapWidth];
	if( isSafeArea(ax, ay)){

		if( bi.isUnique() ){
		//特定個体



			if( isUndevelop(ax, ay) ){					//発展途上
				// Building only goes ahead when the unit stands on an altar whose construction
				// counter has reached its maximum; otherwise it moves to a build site.
				if( ci.getAltar() >= 0 && ci.UnderC == ci.UnderCMax ){
					DebugLog("[COMTHINK] 祭壇思考 "+bi.CallSign);
					res = BuildThink(bi);
				}
				else{									//祭壇の建築が必要
					DebugLog("[COMTHINK] 建設思考 "+bi.CallSign);
					res = MoveAltarCandidate(bi).isValid();
				}
			}
			else{									//発展途上ではない

				// Tests the buildMap slot that chkbit gives for the SUMMON capability, and further
				// down the slot for SHRINE.
				if(buildMap[ax, ay, chkbit[(int)eBldCap.SUMMON]] > 0){//召喚場所があれば
					if( ci.getAltar() >= 0){
						DebugLog("[COMTHINK] 召喚思考 "+bi.CallSign);
						res = BuildThink(bi);
					}
					else{								//祭壇の上にいない場合は召喚できる祭壇に移動する
						CellInfo nst = searchNearestAltar( bi.X, bi.Y, bi.CampNo, eBldCap.SUMMON);
						DebugLog("[COMTHINK] 召喚移動 "+bi.CallSign);
						res = bi.gotoCell( nst );
					}
				}
				else if(buildMap[ax, ay, chkbit[(int)eBldCap.SHRINE]] > 0){//祭祀場所があれば
					CellInfo nst = searchNearestAltar( bi.X, bi.Y, bi.CampNo, eBldCap.SHRINE);
					DebugLog("[COMTHINK] 祭祀移動 "+bi.CallSign);
					res = bi.gotoCell( nst );
				}
				else{
					CellInfo nst = searchNearestAltar( bi.X, bi.Y, bi.CampNo, eBldCap.SUMMON);
					DebugLog("[COMTHINK] 他エリア召喚移動 "+bi.CallSign);
					res = bi.gotoCell( nst );
				}
			}
		}
		else if( isDefender( ax, ay, bi)){
			//守備は待機
			res = MoveNearestAltar( bi ).isValid();
		}

		DebugLog("[内地] "+res+" "+bi.CallSign+"("+bi.ID+") ->" + bi.DX + " , "+ bi.DY);
	}

	// A false result from the whole method makes IndvisualThink switch the unit to "#RETURNBASE".
	if( !res ){
		//内地思考で方針が決まらないなら前線へ出撃する。
		if( bi.isUnique() ){
			CellInfo dest = getNextDevelopmentArea();
			if( dest.isValid() ){
				res = bi.gotoCell(dest);
			}
		}
		if(!res){
			res = ThinkInvade(bi);
		}
	}
	return res;
}
/// <summary>
/// Unique units step one block along the threat gradient. Other units head for the nearest visible
/// enemy altar, and if that fails, for an unexplored cell.
/// </summary>
bool ThinkInvade(ButaiInfo bi){

	bool res = false;
	//次の拠点を決める
	int ax = bi.X/stWidth;//防止が失われているならここでクラッシュ
	int ay = bi.Y/stHeight;

	//外地思考
	if( bi.isUnique() ){
		//特定個体
		int[]  nei = new int[]{ -1,-1,-1,-1 };
		// Off-map neighbours get -1. Slots 0–3 are left, right, up and down; the winning slot
		// index is cast straight to eDir, so this order must match eDir's numbering.
		nei[0] = (0 < ax)			? threatMap[ax-1,ay] : -1;
		nei[1] = (ax < mpWidth-1)	? threatMap[ax+1,ay] : -1;
		nei[2] = (0 < ay)			? threatMap[ax,ay-1] : -1;
		nei[3] = (ay < mpHeight-1)	? threatMap[ax,ay+1] : -1;

		// As used here, the Pair's .x is the slot index and .y is the threat value.
		Pair minP 	= Common.Min(nei, -1);
		Pair maxP 	= Common.Max(nei ,-1);

		// If the current block is worse than every neighbour, the unit retreats to the least
		// threatened one; if it is better than every neighbour, it advances into the most
		// threatened one. Example: current 50 with neighbours 10, 20, 30 and 40 gives a retreat
		// left. In any other case res stays false.
		if( maxP.y < threatMap[ax,ay]){
			res = bi.gotoCell(MoveNeighbour(bi.X,bi.Y, ax, ay, (eDir)minP.x));
		}
		if( minP.y > threatMap[ax,ay]){
			res = bi.gotoCell(MoveNeighbour(bi.X,bi.Y, ax, ay, (eDir)maxP.x));
		}
	}
	else{
		DebugLog("searchNearestEnemyAltar "+bi.CallSign);
		res = bi.gotoCell( searchNearestEnemyAltar(bi.X,bi.Y, bi.CampNo ));//敵祭壇を探して、向かう（MOVE)
		if(!res){
			DebugLog("searchNearestUnexplored "+bi.CallSign);
			res = bi.gotoCell( searchNearestUnexplored(bi.X,bi.Y,bi.CampNo ));//探索場所を探し、未探索場所に向かう（MOVE）
		}
	}
	DebugLog("[外地] "+res+" "+bi.CallSign+"("+bi.ID+") ->" + bi.DX + " , "+ bi.DY);
	return res;
}
public void CheckEmergency(){
//首都の部隊に緊急警報を出す。

	int nearestTgt = 0;//首都 5*5の範囲内の部隊数をカウントする
	int rng = 5*5;//判定半径
	CampInfo ci = (CampInfo)tohorategy.gi.camp[campNo-1];//自陣の情報を持ってくる
	foreach(ButaiInfo bi in tohorategy.gi.butai){
		// Squared distance under 25 means enemies strictly closer than 5 cells to the capital
		// cell.
		if(bi.CampNo != campNo && (bi.X-ci.Capital.x)*(bi.X-ci.Capital.x)+(bi.Y-ci.Capital.y)*(bi.Y-ci.Capital.y) < rng){
			nearestTgt++;
		}
	}
	if(nearestTgt > 0){
		//警戒レベル0
		foreach(ButaiInfo bi in tohorategy.gi.butai){
			if(bi.CampNo == campNo){
				CellInfo bt = tohorategy.gi.map[ci.Capital.x+ci.Capital.y*gmMAP.MAP.MapWidth];
				bi.gotoCell(bt);
				bi.Dest = "RETURNCAPITAL";
				// One own unit is recalled for each enemy counted, in unit-list order; for
				// example, 2 intruders recall the first 2 of this camp's units.
				nearestTgt--;
				if(nearestTgt<= 0){//部隊数>=0になったら終了
					break;
				}
			}
		}
	}
}



/// <summary>
/// Only the listed Dest labels are handled; any other value, such as "#MOVING" or a build command
/// name, leaves the unit untouched.
/// </summary>
public void IndvisualThink(ButaiInfo bi){
//個別思考（普段の行動）
//本当はStateパターンを使うべきだろうが、文法習得も兼ねてあえてifとswitch文で記述する
	bool res = false;
	CellInfo bt = new CellInfo();

	//特定コマンドは優先して実行させる。
	switch(bi.Dest){
		case "#BREAKWALL":
			//近くの敵壁を目指す
			res = bi.gotoCell(searchNearestEnemyWall(bi.X,bi.Y,bi.CampNo));
			break;

		case "#IDLE":
		//待機モード中
			res = ThinkIdle(bi);
			// A failed idle decision turns into a return order, which is handled on a later call.
			if(!res){
				bi.Dest = "#RETURNBASE";
			}
			break;
		case "#RETURNBASE":
		//帰還モード中
			bt = searchNearestAltar(bi.X,bi.Y,bi.CampNo);
			// If a unit already stands on the nearest altar, that unit is changed, not bi: a
			// same-camp occupant is put into "#EMERGENCY", and for any other occupant bi heads for
			// the capital instead.
			ButaiInfo bti = getButaiAt(bt.X,bt.Y);
			if(bti.isExist()){
				if(bti.CampNo == bi.CampNo){
					//自分祭壇上は緊急待機状態に入る
					bti.Dest = "#EMERGENCY";
				}
				else{
					//敵祭壇上なので首都に戻る
					CampInfo ci = (CampInfo)tohorategy.gi.camp[campNo-1];
					CellInfo ct = tohorategy.gi.map[ci.Capital.x+ci.Capital.y*gmMAP.MAP.MapWidth];
					bi.gotoCell(ct);
				}
			}
			else if( bt.isValid()){
				//祭壇があるなら
				bi.DX = bt.X;
				bi.DY = bt.Y;
				bi.Dest = "#MOVING";
			}
			break;
		case "#RETURNCAPITAL"://警戒地への帰還
			// Unlike this class's DebugLog, whose body is empty, this call writes to Unity's
			// console.
			Debug.Log("接近警報発令 "+bi.CallSign);
			CampInfo cici = (CampInfo)tohorategy.gi.camp[bi.CampNo-1];
			bi.DX = cici.Capital.x;
			bi.DY = cici.Capital.y;
			bi.Dest = "#MOVING";
			break;
		case "#INVADE":
			ThinkInvade(bi);
			break;
		// Moves the unit to the nearest own altar other than the cell it stands on, so a unit
		// already on an altar moves on to the next one.
		case "#EMERGENCY":
			//緊急待機（駐屯地に戻る）になら
			//次の拠点を決める
			bt = searchNearestAltarExceptHere(bi.X,bi.Y,bi.CampNo);
			bi.gotoCell(bt);
			//待機モード保留
			break;
	}
}
/// <summary>
/// Lists what the building under the unit allows. Summoning wins while the unit has summoned fewer
/// than 8 times. Otherwise an upgrade or a shrine rite is chosen at random, and the method returns
/// false when neither is allowed.
/// </summary>
bool BuildThink(ButaiInfo bi){
//与えられたユニット情報を使って祭壇の建築を実行する。
	bool res = false;
	CellInfo bt = tohorategy.gi.map[bi.X+bi.Y*gmMAP.MAP.MapWidth];	//指定セル
	

	//建設祭事思考
	BuildInfo bo = gmMAP.BuildData(bt.Obj+(int)eBuild.MAX_TERRAIN);						//建設情報
	ArrayList	ct = new ArrayList();								//建設可能リスト
	if(bo.upgrade.Count > 0) ct.Add("UPG");
	if((bo.bldCap & eBldCap.SUMMON) != 0) ct.Add("SUMMON");
	if((bo.bldCap & eBldCap.SHRINE) != 0) ct.Add("SHRINE");


	if(ct.Count > 0){											//実行可能なら
		if(ct.IndexOf("SUMMON") >= 0 && bi.nSummon < 8){		//道具召喚が可能で
			res = SummonChara(bi);								//８回未満なら召喚する
		}else{
			//入手可能な道具召喚を除外して、実行可能な建設がなくなるなら帰還する
			ct.Remove("SUMMON");
			if(ct.Count > 0){
				// Unity's integer Random.Range excludes its upper bound, so the index is always
				// within the list.
				int idx = UnityEngine.Random.Range(0,ct.Count);//インデックスをランダムで決める
				switch((string)ct[idx])
				{
					case "UPG":
						res = UpgradeAltar(bi);					//祭壇を強化する
						break;
					case "SHRINE":
						res = ResearchShirne(bi);				//祭祀メニュー
						break;
				}
			}else{
				res = false;//その他は命令失敗を返す。
			}
		}
	}

	return res;
}

bool ResearchShirne(ButaiInfo bi){
//祭壇で祭事をする。
	bool res = false;
	// Picks one of five rites with equal chance. If the picked rite is not currently available,
	// the method returns false without trying another.
	int rnd = UnityEngine.Random.Range(0,5);//インデックスをランダムで決める
	int rnd2;
	switch(rnd)
	{
		case 0:
			//データベースの拡張
			if(gmMAP.isEnableImproveBuild(bi.CampNo)){
				bi.cntResearch = 0;
				bi.Dest = eCommandBtn.ImprConst.ToString();
				bi.STAT |= eSTAT.PRAYING;
				res = true;
			}
			break;
		case 1:
			//判明している未研究建設物を研究する
			ArrayList	cbtns =  gmMAP.CollectDevelopment(bi.CampNo);
			if(cbtns.Count > 0){
				gmMAP.DevelopChara(bi, ((string)cbtns[UnityEngine.Random.Range(0, cbtns.Count)]));
				res = true;
			}
			break;
		case 2:
			//記号系D：自勢力攻撃力増加
			rnd2 = UnityEngine.Random.Range(0,4);
			if(gmMAP.isEnableImproveAtk(bi.CampNo, rnd2)){
				bi.cntResearch = 0;
				// rnd2 (0–3) is added to the command's enum value, so four consecutive eCommandBtn
				// entries must follow ImprAtkHu; the same holds for ImprDefHu and ImprSpdHu below.
				bi.Dest = ((eCommandBtn)((int)eCommandBtn.ImprAtkHu+rnd2)).ToString();
				bi.STAT |= eSTAT.PRAYING;
				res = true;
			}
			break;
		case 3:
			//記号系D：自勢力防御力増加
			rnd2 = UnityEngine.Random.Range(0,4);
			if(gmMAP.isEnableImproveDef(bi.CampNo, rnd2)){
				bi.cntResearch = 0;
				bi.Dest = ((eCommandBtn)((int)eCommandBtn.ImprDefHu+rnd2)).ToString();
				bi.STAT |= eSTAT.PRAYING;
				res = true;
			}
			break;
		case 4:
			//記号系D：自勢力移動力増加
			rnd2 = UnityEngine.Random.Range(0,4);
			if(gmMAP.isEnableImproveSpd(bi.CampNo, rnd2)){
				bi.cntResearch = 0;
				bi.Dest = ((eCommandBtn)((int)eCommandBtn.ImprSpdHu+rnd2)).ToString();
				bi.STAT |= eSTAT.PRAYING;
				res = true;
			}
			break;
	}
	return res;
}

/// <summary>
/// Called from BuildThink only when the current building's upgrade list is non-empty, so ct has at
/// least one entry.
/// </summary>
bool UpgradeAltar(ButaiInfo bi){
//祭壇で祭壇を強化する
	bool res = false;
	//次の祭壇を決める
	CellInfo bt = tohorategy.gi.map[bi.X+bi.Y*gmMAP.MAP.MapWidth];//指定セル
	BuildInfo bo = gmMAP.BuildData(bt.Obj+(int)eBuild.MAX_TERRAIN);//建設情報
	ArrayList	ct = new ArrayList();//建設可能リスト
	foreach(string up in bo.upgrade){
		ct.Add(gmMAP.getBuildInfo(up));
	}
	int ax = bi.X/stWidth;//判定セル
	int ay = bi.Y/stHeight;
	int tot = 0;
	for(int i=0;i<5;i++){
		tot += buildMap[ax,ay,i];
	}
	// When the block has no own buildings, or under a quarter of them sit in slot 2, the first
	// summon-capable upgrade is preferred. Example: slot 2 holds 1 of 8, 0.125 < 0.25, so the
	// summon path is taken. If no upgrade is summon-capable, nothing changes and false is
	// returned.
	BuildInfo bb = null;
	//市街地思考
	if( (tot == 0 || buildMap[ax,ay,2]/(float)tot < 0.25f)){
		//召喚型を建築する (ビビリ思考)
		foreach(BuildInfo buf in ct){
			if( (buf.bldCap & eBldCap.SUMMON) != 0){
				bb = buf;
				break; 
			}
		}
		if(bb != null){
			int idx = gmMAP.matchBuildId(bb.ID);
			if(gmMAP.isEnableToBuildAltar(bi.CampNo,idx)){
				bi.Dest = eCommandBtn.BuildSmmn.ToString();
				bi.setSTAT( eSTAT.BUILDING );
				gmMAP.BulidAltar(bi);
				res = true;
			}
			else{
				bi.STAT &= ~eSTAT.PRAYING;
			}
		}
	}
	else{
		//ランダムで決めて上げる
		int n = UnityEngine.Random.Range(0,ct.Count);
		int idx = gmMAP.matchBuildId(((BuildInfo)ct[n]).ID);
		if(gmMAP.isEnableToBuildAltar(bi.CampNo,idx)){
			bi.Dest = "#NONE";
			// An upgrade with the same bldCap as the current building is a rebuild. Otherwise
			// BORDER, MAGIC and SHRINE are tested in that order. Any other upgrade leaves Dest
			// "#NONE", and nothing is built.
			if(((BuildInfo)ct[n]).bldCap == bo.bldCap){
				bi.Dest = eCommandBtn.ReBuild.ToString();
			}
			else if((((BuildInfo)ct[n]).bldCap & eBldCap.BORDER) != 0){
				bi.Dest = eCommandBtn.BuildFort.ToString();
			}
			else if((((BuildInfo)ct[n]).bldCap & eBldCap.MAGIC) != 0){
				bi.Dest = eCommandBtn.BuildMana.ToString();
			}
			else if((((BuildInfo)ct[n]).bldCap & eBldCap.SHRINE) != 0){
				bi.Dest = eCommandBtn.BuildAltar.ToString();
			}
			if(bi.Dest != "#NONE"){
				bi.setSTAT(eSTAT.BUILDING);
				gmMAP.BulidAltar(bi);
				res = true;
			}
		}
		else{
			bi.STAT &= ~eSTAT.PRAYING;
		}
	}
return res;
}

/// <summary>
/// Finds a free neighbouring cell, gathers summon candidates weighted toward attributes this camp
/// has few units of, then creates one unit there.
/// </summary>
bool SummonChara(ButaiInfo bi){
//現在位置にキャラクターを召喚する
	//召喚場所を決める
	CellInfo bt = new CellInfo();
	BuildInfo bo = gmMAP.getInstInfo(bi.X, bi.Y);
	int rng = 0;
	//向いている方向へ召喚
	foreach(eHexDir hex in Enum.GetValues(typeof(eHexDir))){
		// Buildings below level 2 try only the first three directions; higher levels try every
		// eHexDir value.
		if(bo.level < 2 && rng > 2){//Urategyは３方向召喚。市街○は★召喚
			break;
		}
		bt = gmMAP.getUniHex(bi.X, bi.Y, hex);
		if(getButaiAt(bt.X,bt.Y).isExist()){//すでに部隊がいる場所には召喚しない。
			bt = new CellInfo();
			rng++;
			continue;
		}
		// Only a cell with no unit and Obj 0 is accepted; if the loop runs out, bt holds a default
		// cell and the method returns false.
		if(bt.Obj == 0){//空きセルが見つかったら終了
			break;
		}
		bt = new CellInfo();
		rng++;
	}
	if( !bt.isValid() ){//そもそも召喚できる隙間がないならfalse
		return false;
	}
	
	//召喚条件のリストを作る
	ArrayList	ct = new ArrayList();//召喚可能リスト
	//固有位置＞　ランダムで決める
	//特殊武器を召喚する
	UserCardInfo uo = tohorategy.deck[bi.CampNo-1][bi.UID];
	for(int j=0;j<4;j++){
		int ap = uo.getAppend(j);
		if(ap > 0){
			UserCardInfo spec = tohorategy.deck[bi.CampNo-1][ap];
			if(gmMAP.isEnableToSummon(bi.CampNo,spec.ID,bi)){
				ct.Add(new CommandInfo("_"+j.ToString(),bi,true));
			}
			// Only the first non-zero append slot is considered, whether or not it can be
			// summoned.
			break;
		}
	}

	//武器を召喚する
	CampInfo ci = (CampInfo)tohorategy.gi.camp[campNo-1];
	for(int k=0;k<tohorategy._cardInfo.Length;k++){
		CardInfo sci = tohorategy._cardInfo[k];
		DevelopInfo dci = ci.DevelopList[k];
		if(sci.TYPE == uo.SMON && dci.Developed ){
			if(gmMAP.isEnableToSummon(bi.CampNo,sci.ID,bi)){
				ct.Add(new CommandInfo(sci.ID,bi,true));
			}
		}
	}

	//万能型はすでに部隊のいる属性を回避する。
	int[] atcount = new int[4];
	int attot = 0;
	foreach(ButaiInfo buta in tohorategy.gi.butai){
		if(buta.CampNo == campNo){
			atcount[(int)buta.getCharaData().ATTR]++;
			attot++;
		}
	}
	for(int j=0;j<4;j++){
		// The weight is total/count, or total+1 for an attribute with no units. Example: 10 units
		// split 5/4/1/0 give weights 2, 2, 10 and 11. Every weight is at least 1, so dt is empty
		// only when ct is.
		atcount[j] = ( atcount[j] == 0 ? attot+1 : attot /atcount[j]);
	}
	ArrayList	dt = new ArrayList();//補正した召喚可能リスト
	foreach( CommandInfo cif in ct){
		// Keys starting with "_" refer to an append slot number; all other keys are card IDs.
		eATTRIB at = ( cif.CID.IndexOf("_") == 0 ? tohorategy.deck[bi.CampNo-1][uo.getAppend(int.Parse(cif.CID.Substring(1)))].ATTR : tohorategy.CharaData(cif.CID).ATTR );//候補の属性
		for(int j=0;j<atcount[(int)at];j++){
			dt.Add(cif);
		}
	}
	//もし召喚対象がいないなら
	if(dt.Count == 0){
		return false;
	}

	//ランダムで決めて召喚する
	CommandInfo m = (CommandInfo)dt[UnityEngine.Random.Range(0,dt.Count)];
	ButaiInfo newbi = new ButaiInfo();
	if(m.CID.IndexOf("_") == 0){
		UserCardInfo ucd = gmMAP.CardData(bi.CampNo, m.bu.UID);
		int ap = ucd.getAppend(int.Parse(m.CID.Substring(1)));
		newbi = gmMAP.entryButai(bi.CampNo,ap);
	}
	else{
		newbi = gmMAP.entryProductiveButai(bi.CampNo,m.CID);
		newbi.MasterID = bi.ID;
		// Only summons from cards raise the caster's nSummon and consume a summon; append units do
		// not count toward BuildThink's limit of 8.
		m.bu.nSummon++;
		gmMAP.consumeSummon(bi.CampNo, m.CID);
	}
	newbi.X		= bt.X;
	newbi.Y		= bt.Y;
	newbi.Z		= 0;
	newbi.STAT	= eSTAT.NORMAL;
	newbi.CampNo = bi.CampNo;
	// The literal 5 equals stWidth and stHeight, so this marks the caster's block for a map
	// update.
	gmMAP.bUpdMap[ bi.X/5, bi.Y/5] = true;

	return true;
}

//到達済みの出撃予定地を探す
CellInfo getNextDevelopmentArea(){
//発展途上でない場所から発展途上の場所を探します。
	int avr = 0;
	int cnt = 0;
	// Each entry holds a neighbouring block's x, its y and its own-building count, in the Trio's
	// x, y and z.
	ArrayList candNgh = new ArrayList();
	for(int j=0;j<mpHeight;j++){
		for(int i=0;i<mpWidth;i++){
			int lc = buildMap[i,j,0]+buildMap[i,j,1]+buildMap[i,j,2]+buildMap[i,j,3]+buildMap[i,j,4];
			// Only safe blocks that already have own buildings propose neighbours, and only
			// neighbours with fewer buildings than themselves. The neighbours are not checked for
			// safety.
			if( isSafeArea(i, j) && lc > 0 ){			//安全　and　建設あり
				if( 0 < i  ){//エリア内　and　自エリアに比べて発展度が低いなら左を候補に入れる
					int nei = buildMap[i-1,j,0]+buildMap[i-1,j,1]+buildMap[i-1,j,2]+buildMap[i-1,j,3]+buildMap[i-1,j,4];
					if( lc > nei ) candNgh.Add(new Trio(i-1,j,nei));
				}
				if( i < mpWidth-1 ){//エリア内　and　自エリアに比べて発展度が低いなら右を候補に入れる
					int nei = buildMap[i+1,j,0]+buildMap[i+1,j,1]+buildMap[i+1,j,2]+buildMap[i+1,j,3]+buildMap[i+1,j,4];
					if( lc > nei ) candNgh.Add(new Trio(i+1,j,nei));
				}
				if( 0 < j  ){//エリア内　and　自エリアに比べて発展度が低いなら上を候補に入れる
					int nei = buildMap[i,j-1,0]+buildMap[i,j-1,1]+buildMap[i,j-1,2]+buildMap[i,j-1,3]+buildMap[i,j-1,4];
					if( lc > nei ) candNgh.Add(new Trio(i,j-1,nei));
				}
				if( j < mpHeight-1 ){//エリア内　and　自エリアに比べて発展度が低いなら下を候補に入れる
					int nei = buildMap[i,j+1,0]+buildMap[i,j+1,1]+buildMap[i,j+1,2]+buildMap[i,j+1,3]+buildMap[i,j+1,4];
					if( lc > nei ) candNgh.Add(new Trio(i,j+1,nei));
				}
				cnt++;
				avr += lc;
			}
		}
	}
	// The average is taken over the proposing blocks only, with integer division.
	avr = ( cnt == 0 ? 0 : avr / cnt);

	Trio gmx =  new Trio(-1, -1, -1);
	if( candNgh.Count > 0 ){
		//隣接地は平均より発展度が低いなら、
		foreach(Trio nei in candNgh){
			// Chooses the most developed candidate that is still below average. Example: averages
			// 4, candidates with 0 and 3 gives 3. On ties the earlier candidate is kept.
			if(nei.z < avr){
				if(nei.z > gmx.z ){
					gmx = nei;
				}
			}
		}
	}
	if( gmx.x >= 0 ){
		return SearchBuildCandidate(gmx.x,gmx.y);
	}
	else{
		return new CellInfo();
	}
}

/// <summary>
/// Scores each cell of block (x,y) from gmMAP.OptMap, lowers scores near existing buildings, and
/// returns the best empty cell, or a default CellInfo when no score is above 0.
/// </summary>
CellInfo SearchBuildCandidate(int x,int y){
//ブロック（x,y)の中から建設箇所を見つけ、その座標を返す。
	//開発速度を優先するなら：建設場所の密度を返せば良い。
	int[,] tOptMap = new int[stWidth,stHeight];
	for(int j=0;j<stWidth;j++){
		for(int i=0;i<stHeight;i++){
			tOptMap[j,i] = gmMAP.OptMap[x*stWidth+j,y*stHeight+i];
		}
	}

	//すでに建設してあるなら減点する
	foreach(CellInfo bld in gmMAP.build){
		if(isInner(bld.X, bld.Y, x, y)){
			// Negative r gives an empty inner loop, so only rings r = 1 to 5 apply. Each side of
			// the square ring takes 10*r off every in-block cell it covers. Example: a cell 2 to
			// the right loses 20, while a corner cell at (2,2) lies on two sides and loses 40.
			for(int r=-5;r<=5;r++){
				for(int w=-r;w<=r;w++){
					if(gmMAP.isInMap(bld.X+w,bld.Y-r)  && isInner(bld.X+w,bld.Y-r, x, y) ){ tOptMap[bld.X+w-x*stWidth,bld.Y-r-y*stHeight] -= 10*r; }
					if(gmMAP.isInMap(bld.X+w,bld.Y+r)  && isInner(bld.X+w,bld.Y+r, x, y) ){ tOptMap[bld.X+w-x*stWidth,bld.Y+r-y*stHeight] -= 10*r; }
					if(gmMAP.isInMap(bld.X-r,bld.Y+w)  && isInner(bld.X-r,bld.Y+w, x, y) ){ tOptMap[bld.X-r-x*stWidth,bld.Y+w-y*stHeight] -= 10*r; }
					if(gmMAP.isInMap(bld.X+r,bld.Y+w)  && isInner(bld.X+r,bld.Y+w, x, y) ){ tOptMap[bld.X+r-x*stWidth,bld.Y+w-y*stHeight] -= 10*r; }
				}
			}
		}
	}

	//都市計画優良度を利用して、値がもっとも高い座標を返す。
	int max = 0;
	int posX = 0;
	int posY = 0;
	CellInfo ci = new CellInfo();
	for(int i=0;i<stWidth;i++){
		for(int j=0;j<stHeight;j++){
			// Strict > keeps the first best cell on ties, and requires Obj 0, meaning an empty
			// cell.
			if( tOptMap[i,j] > max && tohorategy.gi.map[i+x*stWidth+(j+y*stHeight)*gmMAP.MAP.MapWidth].Obj == 0 ){
				max = tOptMap[i,j];
				posX = i;
				posY = j;
			}
		}
	}
	if( max > 0 ){
		ci = tohorategy.gi.map[posX+x*stWidth+(posY+y*stHeight)*gmMAP.MAP.MapWidth];
	}

	DebugLog("SearchBuildCandidate x,y = "+x+","+y+" is..."+ci.X+","+ci.Y);
	
	return ci;
}


/// <summary>
/// Returns the first unit on that cell, or a new ButaiInfo that callers test with isExist.
/// </summary>
ButaiInfo getButaiAt( int x, int y){
//指定座標にいるユニットを返す
	foreach(ButaiInfo buta in tohorategy.gi.butai){
		if(buta.X == x && buta.Y == y){
			return buta;
		}
	}
	return new ButaiInfo();
}
/// <summary>
/// eBldCap.NONE means any capability is accepted.
/// </summary>
CellInfo searchNearestAltar(int x, int y, int campno){
//最も近い祭壇を探す
	return searchNearestAltar(x,y,campno,eBldCap.NONE);
}
//最も近い建築タイプの祭壇を探す
CellInfo searchNearestAltar(int x, int y, int campno, eBldCap bltCap){
	// Considers only own buildings with types in [ALTAR, BASE) and skips those occupied by an own
	// unit. A capability filter needs an exact bldCap match, not a bit test. Distance is squared
	// Euclidean, and ties keep the earlier building.
	int dst = int.MaxValue;
	CellInfo res = new CellInfo();
	foreach(CellInfo ci in gmMAP.build){
		if( ci.Ocp == campno && ci.Ocp > 0 ){//自陣の駒を選んで
			int btype = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth].Obj;//建築物の種別を取って
			BuildInfo bi = gmMAP.BuildData( btype+(int)eBuild.MAX_TERRAIN );//データベースから呼び出す
			if( (int)eBuild.ALTAR <= btype && btype < (int)eBuild.BASE ){//阿楚紀以外除外
				if( gmMAP.getButaiInfo(ci.X,ci.Y).CampNo == campno ) continue;//駒がいるところは除外
				if( bltCap != eBldCap.NONE && bi.bldCap != bltCap ) continue;//特定建築物の時はそれ以外除外
				int lcl_dst = (ci.X-x)*(ci.X-x)+(ci.Y-y)*(ci.Y-y);//距離を計算して
				if( lcl_dst < dst ){
					dst = lcl_dst;
					res = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth];
				}
			}
		}
	}
	return res;
}
//ここにいる場合を除いて、次に最も近い祭壇を探す
CellInfo searchNearestAltarExceptHere(int x, int y, int campno){
	// Unlike searchNearestAltar, this skips only the given cell, ignores occupancy and takes no
	// capability filter.
	int dst = int.MaxValue;
	CellInfo res = new CellInfo();
	foreach(CellInfo ci in gmMAP.build){
		if( ci.X == x && ci.Y == y ){
			continue;//ここにいる場合は対象外
		}
		if( ci.Ocp == campno && ci.Ocp > 0 ){//自陣の駒を選んで
			int btype = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth].Obj;//建築物の種別を取って
			if( (int)eBuild.ALTAR <= btype && btype < (int)eBuild.BASE ){//阿楚紀以外除外
				int lcl_dst = (ci.X-x)*(ci.X-x)+(ci.Y-y)*(ci.Y-y);//距離を計算して
				if( lcl_dst < dst ){
					dst = lcl_dst;
					res = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth];
				}
			}
		}
	}
	return res;
}
/// <summary>
/// Looks only at other camps' buildings that this camp currently sees, with types in [ALTAR,
/// BUILD). Distance is measured to the building, but an occupied target is swapped for its first
/// free neighbouring cell, or kept if none is free.
/// </summary>
CellInfo searchNearestEnemyAltar(int x, int y, int campno){
//視界内の最も近い敵祭壇*を探す
	int dst = int.MaxValue;
	CellInfo res = new CellInfo();
	foreach(CellInfo ci in gmMAP.build){
		CampInfo ci2 = (CampInfo)tohorategy.gi.camp[campno-1];

		if( ci.Ocp != campno && ci.Ocp > 0 && ci2.sight[ci.X+ci.Y*gmMAP.MAP.MapWidth] > 0 ){
			int btype = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth].Obj;
			if( (int)eBuild.ALTAR <= btype && btype < (int)eBuild.BUILD ){//城塞・出撃地点以外除外
				int lcl_dst = (ci.X-x)*(ci.X-x)+(ci.Y-y)*(ci.Y-y);
				if( lcl_dst < dst ){
					dst = lcl_dst;
					res = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth];
					//隣に空き地がある場合はそっちを目的地とする。
					if(getButaiAt(res.X,res.Y).isExist()){
						foreach(eHexDir hex in Enum.GetValues(typeof(eHexDir)))
						{
							CellInfo hxc = gmMAP.getUniHex(res.X,res.Y,hex);
							if(!getButaiAt(hxc.X,hxc.Y).isExist()){
								res = hxc;
								break;
							}
						}
					}
				}
			}
		}
	}
	return res;
}
/// <summary>
/// Same scan as searchNearestEnemyAltar, limited to type WALL, with no swap for occupied cells.
/// </summary>
CellInfo searchNearestEnemyWall(int x, int y, int campno){
//視界内の最も近い敵城塞*を探す
	int dst = int.MaxValue;
	CellInfo res = new CellInfo();
	foreach(CellInfo ci in gmMAP.build){
		CampInfo ci2 = (CampInfo)tohorategy.gi.camp[campno-1];

		if( ci.Ocp != campno && ci.Ocp > 0 && ci2.sight[ci.X+ci.Y*gmMAP.MAP.MapWidth] > 0 ){
			int btype = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth].Obj;
			if( btype == (int)eBuild.WALL  ){//城塞以外除外
				int lcl_dst = (ci.X-x)*(ci.X-x)+(ci.Y-y)*(ci.Y-y);
				if( lcl_dst < dst ){
					dst = lcl_dst;
					res = tohorategy.gi.map[ci.X+ci.Y*gmMAP.MAP.MapWidth];
				}
			}
		}
	}
	DebugLog("searchNearestEnemyWall from "+x+","+y+" is..."+res.X+","+res.Y);
	return res;
}
/// <summary>
/// Regions here are mpWidth by mpHeight cells. Example: on a 50×50 map, mpWidth is 10, so x = 23
/// falls in region 2. Visible cells in the current region are counted into unexplMap. Among unseen,
/// empty, non-border cells, the one with the greatest hex range from (x,y) is returned.
/// </summary>
CellInfo searchNearestUnexplored(int x, int y, int campno){
//現在位置から最も近い未探索クロックを探す
	int j = -1;//未探索クロック
	int k = -1;//未探索クロック
	int dst = 0;//未探索度
	Pair[] dir = new Pair[]{ new Pair(-1,0), new Pair(1,0), new Pair(0,-1), new Pair(0,1)};//方向配列
	int x0 = x/mpWidth;
	int y0 = y/mpHeight;
	unexplMap[x0,y0] = 0;
	Pair ext = new Pair(x0,y0);//立ち位置クロック
	for(int i=0; i<mpHeight;i++){//立ち位置クロックから外周に向けて全探索をかける
		for(int j1=0; j1<mpWidth;j1++){
			CampInfo ci = (CampInfo)tohorategy.gi.camp[campno-1];
			if( ci.sight[ext.x*mpWidth+j1+(ext.y*mpHeight+i)*gmMAP.MAP.MapWidth] > 0 ){
				unexplMap[ext.x,ext.y]++;
			}
			if( ((CampInfo)tohorategy.gi.camp[campno-1]).sight[ext.x*mpWidth+j1+(ext.y*mpHeight+i)*gmMAP.MAP.MapWidth] == 0){
				int lcl_dst = gmMAP.getHexRange(x,y,ext.x*mpWidth+j1,ext.y*mpHeight+i);
				if( tohorategy.gi.map[ext.x*mpWidth+j1+(ext.y*mpHeight+i)*gmMAP.MAP.MapWidth].Obj != 0 ) continue;
				if( ext.x*mpWidth+j1 == 0 ) continue;
				if( ext.x*mpWidth+j1 == gmMAP.MAP.MapWidth - 1 ) continue;
				if( ext.y*mpHeight+i == 0 ) continue;
				if( ext.y*mpHeight+i == gmMAP.MAP.MapHeight - 1 ) continue;
				// Strict < with dst starting at 0 picks the farthest candidate, and a candidate at
				// range 0 is never picked.
				if( dst < lcl_dst ){
					dst = lcl_dst;
					j = j1;
					k = i;
				}
			}
		}
	}
	DebugLog("調査エリア x= " + (ext.x*mpWidth)+"～"+(ext.x*mpWidth + mpWidth-1) + " y= " + (ext.y*mpHeight)+"～"+(ext.y*mpHeight + mpHeight-1 ) );
	DebugLog("距離"+dst + " （i,j）= "+ j +"," +k);
	DebugLog("x,y= "+(ext.x*mpWidth+j)+ " , "+(ext.y*mpHeight+k));

	//方向を除く移動距離を計算する
	if(dst != 0){
		//現エリアに未探索がある場合、位置を与える
		CellInfo res = tohorategy.gi.map[ext.x*mpWidth+j+(ext.y*mpHeight+k)*gmMAP.MAP.MapWidth];
		DebugLog("searchNearestUnexplored(1) from "+x+","+y+" is..."+res.X+","+res.Y+" 0bj= "+res.Obj);
		return res;
	}
	// When no unseen cell qualifies, the region with the lowest stored count is chosen, the first
	// in row order on ties, and gmMAP finds an enterable cell near its centre.
	DebugLog("他エリア確認");
	//現エリアにすべて
	dst = int.MaxValue;
	int lx = -1;
	int ly = -1;
	for( int i=0;i<stHeight;i++){
		for( int j1=0;j1<stWidth;j1++){
			if( unexplMap[j1,i] < dst ){
				dst = unexplMap[j1,i];
				lx = j1;
				ly = i;
			}
		}
	}
	if(dst < int.MaxValue){
		//未探索クロックより、
		return gmMAP.SearchEnableToEnter(lx*mpWidth+mpWidth/2,ly*mpHeight+mpHeight/2);
	}
	return searchNearestAltar(x, y, campno);

}
/// <summary>
/// dir must be 0 to 3 (left, right, up, down), since it also indexes rcldir. The start point is set
/// just past the block edge on that side. The walk then takes up to 5 steps in that direction and
/// stops at the first in-map cell whose Obj is below 100, returning the last cell read.
/// </summary>
CellInfo SearchEnableToEnter(int x, int y, int dir){
//指定座標から数えて5マスまでうごけたらその場所へ行けるようにする
	int ax = x/stWidth;
	int ay = y/stHeight;
	Pair[] rcldir = new Pair[]{ new Pair(-1,0), new Pair(1,0), new Pair(0,-1), new Pair(0,1)};//方向配列
	CellInfo res = new CellInfo();
	Pair pos = new Pair(x,y);
	if(dir == 0){
		pos = new Pair(ax*mpWidth-2,y);
	}
	if(dir == 1){
		pos = new Pair((ax+1)*mpWidth+1,y);
	}
	if(dir == 2){
		pos = new Pair(x,ay*mpHeight-2);
	}
	if(dir == 3){
		pos = new Pair(x,(ay+1)*mpHeight+1);
	}

	for(int t=0; t<5;t++){
		DebugLog("Checking... x="+(pos.x+rcldir[dir].x*t)+" y="+(pos.y+rcldir[dir].y*t));
		if( 0 <= pos.x+rcldir[dir].x*t && pos.x+rcldir[dir].x*t < gmMAP.MAP.MapWidth  && 0 <= pos.y+rcldir[dir].y*t && pos.y+rcldir[dir].y*t < gmMAP.MAP.MapHeight ){
			res = tohorategy.gi.map[(pos.x+rcldir[dir].x*t)+(pos.y+rcldir[dir].y*t)*gmMAP.MAP.MapWidth];
		}
		if( res.Obj < 100  ){
			//移動不能な地形に当たったら抜ける
			break;
		}
	}

	DebugLog("SearchEnableToEnter  x="+res.X+" y="+res.Y);
	return res;
}
	
}
