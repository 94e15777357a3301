// carCtrler, carCtrler03, carCtrler04 の定数

//方角 (テンキーの数字)
public enum direction
{
	N = 8,
	E = 6,
	W = 4,
	S = 2,
}

//道路の種類 (roadData の値)
public enum ROAD
{
	straight = 0,
	curve = 1,
	T = 2,
	cross = 3,
}

//車の状態
public enum CAR_DRIVE
{
	straight = 0,
	right = 1,
	rightend = 2,
	next = 3,
	uturn = 4,
}
