/*
 * Computes match rewards from formula strings in a JSON config. Init compiles each formula into an
 * NCalc Expression: a set of three (Rp, Vp, Xp) for each attack or defence outcome, plus a
 * unit-destroyed bonus. It must run before any evaluation. Each evaluation writes attacker and
 * defender values into the stored expression's parameters, evaluates it and converts the result to
 * int.
 */
using UnityEngine;
using NCalc;
using Newtonsoft.Json;


// ======================================================
public class RewardExp
{
	public Expression mRp;
	public Expression mVp;
	public Expression mXp;

	/// <summary>
	/// Holds the three formula strings for one outcome as compiled expressions.
	/// </summary>
	public RewardExp(RewardExpression.Attr cfg)
	{
		mRp = new Expression(cfg.mRp);
		mVp = new Expression(cfg.mVp);
		mXp = new Expression(cfg.mXp);
	}
}
// ======================================================
public struct RewardExpression
{
	public Attr mAtkWon;
	public Attr mAtkLost;
	public Attr mDefWon;
	public Attr mDefLost;
	public string mUnitDestroyedBonus;

	public string JsonSerialize()
	{
		return JsonConvert.SerializeObject( this, Formatting.Indented);
	}

	public static RewardExpression JsonDeserialize( string jsonCfg )
	{
		JsonSerializerSettings settings = new JsonSerializerSettings();
		// A JSON property with no matching field makes deserialization throw instead of being
		// ignored.
		settings.MissingMemberHandling = MissingMemberHandling.Error;
		return JsonConvert.DeserializeObject<RewardExpression>( jsonCfg, settings );
	}

	public struct Attr{	public string mRp;	public string mVp;	public string mXp;	}

}
// ======================================================
public static class Rewards
{
	private static RewardExp mExpressionAtkWon;
	private static RewardExp mExpressionAtkLost;
	private static RewardExp mExpressionDefWon;
	private static RewardExp mExpressionDefLost;
	private static Expression mExpressionBonusUnitDestroyed;


	public static void Init(string jsonCfg)
	{
		RewardExpression cfg = RewardExpression.JsonDeserialize(jsonCfg);

		mExpressionAtkWon = new RewardExp(cfg.mAtkWon);
		mExpressionAtkLost = new RewardExp(cfg.mAtkLost);
		mExpressionDefWon = new RewardExp(cfg.mDefWon);
		mExpressionDefLost = new RewardExp(cfg.mDefLost);
		mExpressionBonusUnitDestroyed = new Expression(cfg.mUnitDestroyedBonus);

	}


	public static void AtkEvalReward(PlayerGameInfo attacker, PlayerGameInfo defender, out int rewardRp, out int rewardVp, out int rewardXp)
	{
		int defRp = defender.info.rep;
		int defVp = defender.vp;
		Debug.Log("DEF VP:"+defVp);
		if(defRp == 0){defRp = 1;}
		// Uses the attacker-won formulas; the other three Eval methods differ only in which
		// outcome set they read.
		rewardRp = ExpressionEval(mExpressionAtkWon.mRp, attacker, defender);
		rewardVp = ExpressionEval(mExpressionAtkWon.mVp, attacker, defender); 
		rewardXp = ExpressionEval(mExpressionAtkWon.mXp, attacker, defender); 
	}

	public static void AtkEvalLoss(PlayerGameInfo attacker, PlayerGameInfo defender, out int lossRp, out int lossVp, out int lossXp)
	{
		lossRp = ExpressionEval(mExpressionAtkLost.mRp, attacker, defender);
		lossVp = ExpressionEval(mExpressionAtkLost.mVp, attacker, defender);
		lossXp = ExpressionEval(mExpressionAtkLost.mXp, attacker, defender);
	}

	public static void DefEvalReward(PlayerGameInfo attacker, PlayerGameInfo defender, out int rewardRp, out int rewardVp, out int rewardXp)
	{
		rewardRp = ExpressionEval(mExpressionDefWon.mRp, attacker, defender);
		rewardVp = ExpressionEval(mExpressionDefWon.mVp, attacker, defender); 
		rewardXp = ExpressionEval(mExpressionDefWon.mXp, attacker, defender); 
	}

	public static void DefEvalLoss(PlayerGameInfo attacker, PlayerGameInfo defender, out int lossRp, out int lossVp, out int lossXp)
	{
		lossRp = ExpressionEval(mExpressionDefLost.mRp, attacker, defender);
		lossVp = ExpressionEval(mExpressionDefLost.mVp, attacker, defender);
		lossXp = ExpressionEval(mExpressionDefLost.mXp, attacker, defender);
	}

	public static int UnitDestroyedEvalVp(UnitAttr unitAttr)
	{
		// The bonus formula gets one parameter, unitCost.
		mExpressionBonusUnitDestroyed.Parameters["unitCost"] = unitAttr.mUnitCost;
		return System.Convert.ToInt32(mExpressionBonusUnitDestroyed.Evaluate());
	}

	private static int ExpressionEval(Expression ex, PlayerGameInfo attacker, PlayerGameInfo defender)
	{
		// A reputation of zero or below becomes 1 (for example -5 becomes 1), so formulas can
		// divide by atkRp or defRp; vp is passed unchanged.
		int attackerRp = attacker.info.rep; if(attackerRp <= 0){attackerRp = 1;}
		int defenderRp = defender.info.rep; if(defenderRp <= 0){defenderRp = 1;}

		// Parameters are set on the shared stored Expression, so each call overwrites the values
		// left by the previous one.
		ex.Parameters["atkRp"] = attackerRp;
		ex.Parameters["atkVp"] = attacker.vp;

		ex.Parameters["defRp"] = defenderRp;
		ex.Parameters["defVp"] = defender.vp;
		
		// Convert.ToInt32 rounds a fractional result to the nearest integer with halves going to
		// even: 2.5 becomes 2 and 3.5 becomes 4.
		return System.Convert.ToInt32(ex.Evaluate());

	}
}
