/*
 * Holds two unrelated pieces of game logic. HeroVO stores each stat as a base value, a per-level
 * factor and a threshold level; its Get methods add (level - threshold) × factor once the level
 * passes the threshold, and some of them roll a random chance. SkillManager keeps the last seven
 * type numbers added in a queue and matches the newest entries against a fixed list of skills.
 * When a skill matches, it spawns that skill's effect prefab. InitSkill must run before any type
 * is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// At a level equal to a threshold the added term is zero. The &gt;= tests used by some stats and
/// the &lt;= tests used by others therefore give the same result there.
/// </summary>
public class HeroVO 
{
	private int heroID;
	private int heroType;
	private string name;
	private string image;
	private string detail;
	
	private int lifeBase;
	private int lifeFactor;
	private int lifeFactorLevel;
	
	private int attackRangeMin;
	private int attackRangeMax;
	private int attackFactor;
	private int attackFactorLevel;
	
	private float critRate;
	private float critAmt;
	private float critFactor;
	private int critFactorLevel;
	private bool critAll;
	
	private float vampireAmt;
	private float vampireFactor;
	private int vampireFactorLevel;
	private bool vampireAll;
	
	private float sputteringAmt;
	private float sputteringFactor;
	private int sputteringFactorLevel;
	private bool sputteringAll;
	
	private float dodgeRate;
	private float dodgeAmt;
	private float dodgeFactor;
	private int dodgeFactorLevel;
	private bool dodgeAll;
	
	private int attackSuperimposedAmt;
	private int attackSuperimposedFactor;
	private int attackSuperimposedFactorLevel;
	
	private float healAmt;
	private float healFactor;
	private int healFactorLevel;
	private bool healAll;
	
	private int attackPlusAmt;
	private int attackPlusFactor;
	private int attackPlusFactorLevel;
	
	private float protectionPercent;
	private float protectionFactor;
	private int protectionFactorLevel;
	private bool protectionAll;
	
	public HeroVO()
	{
	}

	public int HeroID {
		get {
			return heroID;
		}
		set {
			heroID = value;
		}
	}
	public int HeroType {
		get {
			return heroType;
		}
		set {
			heroType = value;
		}
	}
	public string Name {
		get {
			return name;
		}
		set {
			name = value;
		}
	}
	public string Image {
		get {
			return image;
		}
		set {
			image = value;
		}
	}
	public string Detail {
		get {
			return detail;
		}
		set {
			detail = value;
		}
	}
	public int LifeBase {
		get {
			return lifeBase;
		}
		set {
			lifeBase = value;
		}
	}
	
	/// <summary>
	/// Example: lifeBase 100, lifeFactor 10, lifeFactorLevel 3. Level 5 gives 100 + 2×10 = 120,
	/// then ×1.5 = 180; level 2 stays at 100 and becomes 150. The cast truncates, so a pre-bonus
	/// 101 becomes 151.
	/// </summary>
	public int GetLifeCount(int level)
	{
		int life;
		if(level >= lifeFactorLevel)
		{
			life = lifeBase + (level - lifeFactorLevel) * lifeFactor;
		}
		else
		{
			life = lifeBase;
		}
		// add a percent value
		life = (int)((float)life * 1.5f);
		return life;
	}

public string GetSpecialSkillDesc(int level)
{
	return "No";
}

public string GetHeroTip(int level)
{
	return "No";
}
	//=========== life ===========
	public int LifeFactor {
		get {
			return lifeFactor;
		}
		set {
			lifeFactor = value;
		}
	}
	public int LifeFactorLevel {
		get {
			return lifeFactorLevel;
		}
		set {
			lifeFactorLevel = value;
		}
	}
	
	//=========== attack ===========
	public int AttackRangeMin {
		get {
			return attackRangeMin;
		}
		set {
			attackRangeMin = value;
		}
	}
	
	public int GetAttackMin(int level)
	{
		if(level >= attackFactorLevel)
		{
			return attackRangeMin + (level - attackFactorLevel) * attackFactor;
		}
		return attackRangeMin;
	}
	
	public int GetAttackMax(int level)
	{
		if(level >= attackFactorLevel)
		{
			return attackRangeMax + (level - attackFactorLevel) * attackFactor;
		}
		return attackRangeMax;
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes its upper bound, hence the + 1 that makes
	/// attackRangeMax reachable. Example: range 10–20, attackFactorLevel 2, attackFactor 3 and
	/// level 4 give a roll of 10–20 plus 6, so 16–26. That is the same span GetAttackMin and
	/// GetAttackMax report.
	/// </summary>
	public int GetAttackDamage(int level)
	{
		int orgDamage = UnityEngine.Random.Range(attackRangeMin, attackRangeMax + 1);
		int damage;
		if(level >= attackFactorLevel)
		{
			damage = orgDamage + (level - attackFactorLevel) * attackFactor;
		}
		else
		{
			damage = orgDamage;
		}
		return damage;
	}

	public int AttackRangeMax {
		get {
			return attackRangeMax;
		}
		set {
			attackRangeMax = value;
		}
	}
	public int AttackFactor {
		get {
			return attackFactor;
		}
		set {
			attackFactor = value;
		}
	}
	public int AttackFactorLevel {
		get {
			return attackFactorLevel;
		}
		set {
			attackFactorLevel = value;
		}
	}

	//=========== critical ===========
	public float CritRate {
		get {
			return critRate;
		}
		set {
			critRate = value;
		}
	}
	
	/// <summary>
	/// Returns a damage multiplier, where 1 means no critical hit. The guards test the base
	/// critRate rather than the level-scaled rate, and a critAmt below 1 turns crits off. The 0–999
	/// roll is compared inclusively, so a level rate of 0.1 hits on rolls 0 to 100.
	/// </summary>
	public float GetCriticalAmt(int level)
	{
		if(critRate <= 0f)
		{
			return 1f;
		}
		if(critAmt < 1f)
		{
			return 1f;
		}
		if(UnityEngine.Random.Range(0, 1000) <= (GetCriticalRate(level) * 1000f))
		{
			return critAmt;
		}
		return 1f;
	}
	
	/// <summary>
	/// Not clamped: far enough above critFactorLevel the rate passes 1, and then every roll hits.
	/// </summary>
	public float GetCriticalRate(int level)
	{
		float rate;
		if(level <= critFactorLevel)
		{
			rate = critRate;
		}
		else
		{
			rate = critRate + (level - critFactorLevel) * critFactor;
		}
		return rate;
	}
	public float CritAmt {
		get {
			return critAmt;
		}
		set {
			critAmt = value;
		}
	}
	public float CritFactor {
		get {
			return critFactor;
		}
		set {
			critFactor = value;
		}
	}
	public int CritFactorLevel {
		get {
			return critFactorLevel;
		}
		set {
			critFactorLevel = value;
		}
	}
	public bool CritAll {
		get {
			return critAll;
		}
		set {
			critAll = value;
		}
	}

	//=========== vampire ===========
	public float VampireAmt {
		get {
			return vampireAmt;
		}
		set {
			vampireAmt = value;
		}
	}
	
	public float GetVampireAmt(int level)
	{
		float amt;
		if(level <= vampireFactorLevel)
		{
			amt = vampireAmt;
		}
		else
		{
			amt = vampireAmt + (level - vampireFactorLevel) * vampireFactor;
		}
		return amt;
	}
	
	public float VampireFactor {
		get {
			return vampireFactor;
		}
		set {
			vampireFactor = value;
		}
	}
	public int VampireFactorLevel {
		get {
			return vampireFactorLevel;
		}
		set {
			vampireFactorLevel = value;
		}
	}
	public bool VampireAll {
		get {
			return vampireAll;
		}
		set {
			vampireAll = value;
		}
	}

	//=========== sputtering ===========
	public float SputteringAmt {
		get {
			return sputteringAmt;
		}
		set {
			sputteringAmt = value;
		}
	}
	
	/// <summary>
	/// The guards look at the base amount: a base of 0 or less yields 0, and a base of 1 or more
	/// yields 1 at any level. Otherwise the scaled value is capped at 1. For example, base 0.4,
	/// factor 0.2 and four levels past the threshold give min(1, 1.2) = 1.
	/// </summary>
	public float GetSputteringAmt(int level)
	{
		if(SputteringAmt <= 0f)
		{
			return 0f;
		}
		if(SputteringAmt >= 1f)
		{
			return 1f;
		}
		if(level >= sputteringFactorLevel)
		{
			return Math.Min(1f, sputteringAmt + (level - sputteringFactorLevel) * sputteringFactor);
		}
		return sputteringAmt;
	}
	public float SputteringFactor {
		get {
			return sputteringFactor;
		}
		set {
			sputteringFactor = value;
		}
	}
	public int SputteringFactorLevel {
		get {
			return sputteringFactorLevel;
		}
		set {
			sputteringFactorLevel = value;
		}
	}
	public bool SputteringAll {
		get {
			return sputteringAll;
		}
		set {
			sputteringAll = value;
		}
	}

	//=========== dodge ===========
	public float DodgeRate {
		get {
			return dodgeRate;
		}
		set {
			dodgeRate = value;
		}
	}
	public float DodgeAmt {
		get {
			return dodgeAmt;
		}
		set {
			dodgeAmt = value;
		}
	}
	/// <summary>
	/// The comparison is strict, so a dodge amount of 0.25 succeeds on rolls 0 to 249, which is 250
	/// of 1000. An amount of 1 or more always dodges, and 0 or less never does.
	/// </summary>
	public bool Dodge(int level)
	{
		float dodgeVal =GetDodgeAmt(level);
		if(UnityEngine.Random.Range(0, 1000) < dodgeVal * 1000f)
		{
			return true;
		}
		return false;
	}
	
	public float GetDodgeAmt(int level)
	{
		float amt;
		if(level <= dodgeFactorLevel)
		{
			amt = dodgeRate;
		}
		else
		{
			amt = dodgeRate + (level - dodgeFactorLevel) * dodgeFactor;
		}
		return amt;
	}
	public float DodgeFactor {
		get {
			return dodgeFactor;
		}
		set {
			dodgeFactor = value;
		}
	}
	public int DodgeFactorLevel {
		get {
			return dodgeFactorLevel;
		}
		set {
			dodgeFactorLevel = value;
		}
	}
	
	public bool DodgeAll {
		get {
			return dodgeAll;
		}
		set {
			dodgeAll = value;
		}
	}
	
	//=========== attackSuperimposed ===========
	public int AttackSuperimposedAmt {
		get {
			return attackSuperimposedAmt;
		}
		set {
			attackSuperimposedAmt = value;
		}
	}
	
	public int GetAttackSuperimposedAmt(int level)
	{
		if(level >= attackSuperimposedFactorLevel)
		{
			return attackSuperimposedAmt + (level - attackSuperimposedFactorLevel) * attackSuperimposedFactor;
		}
		return attackSuperimposedAmt;
	}
	public int AttackSuperimposedFactor {
		get {
			return attackSuperimposedFactor;
		}
		set {
			attackSuperimposedFactor = value;
		}
	}
	public int AttackSuperimposedFactorLevel {
		get {
			return attackSuperimposedFactorLevel;
		}
		set {
			attackSuperimposedFactorLevel = value;
		}
	}

	//=========== heal ===========
	public float HealAmt {
		get {
			return healAmt;
		}
		set {
			healAmt = value;
		}
	}
	
	/// <summary>
	/// The float sum is cast to int, which truncates toward zero. HealAmt 10.5, factor 1.2 and two
	/// levels past the threshold give 12.9, so 12.
	/// </summary>
	public int GetHealAmt(int level)
	{
		if(level >= healFactorLevel)
		{
			return (int)(HealAmt + (level - healFactorLevel) * healFactor);
		}
		return (int)HealAmt;
	}
	public float HealFactor {
		get {
			return healFactor;
		}
		set {
			healFactor = value;
		}
	}
	public int HealFactorLevel {
		get {
			return healFactorLevel;
		}
		set {
			healFactorLevel = value;
		}
	}
	public bool HealAll {
		get {
			return healAll;
		}
		set {
			healAll = value;
		}
	}

	//=========== attackPlus ===========
	public int AttackPlusAmt {
		get {
			return attackPlusAmt;
		}
		set {
			attackPlusAmt = value;
		}
	}
	
	public int GetAttackPlusAmt(int level)
	{
		if(level >= attackPlusFactorLevel)
		{
			return attackPlusAmt + (level - attackPlusFactorLevel) * attackPlusFactor;
		}
		return attackPlusAmt;
	}
	public int AttackPlusFactor {
		get {
			return attackPlusFactor;
		}
		set {
			attackPlusFactor = value;
		}
	}
	public int AttackPlusFactorLevel {
		get {
			return attackPlusFactorLevel;
		}
		set {
			attackPlusFactorLevel = value;
		}
	}
	
	//=========== protection ===========
	
	public float ProtectionPercent {
		get {
			return protectionPercent;
		}
		set {
			protectionPercent = value;
		}
	}
	public float ProtectionFactor {
		get {
			return protectionFactor;
		}
		set {
			protectionFactor = value;
		}
	}
	public int ProtectionFactorLevel {
		get {
			return protectionFactorLevel;
		}
		set {
			protectionFactorLevel = value;
		}
	}
	
	public float GetProtectionAmt(int level)
	{
		if(level >= protectionFactorLevel)
		{
			return protectionPercent + (level - protectionFactorLevel) * ProtectionFactor;
		}
		return protectionPercent;
	}
	
	public bool ProtectionAll {
		get {
			return protectionAll;
		}
		set {
			protectionAll = value;
		}
	}
}





/// <summary>
/// The instance registers itself in Start, so GetInstance returns null until that has run.
/// </summary>
public class SkillManager : MonoBehaviour {
	
	private const int QUEUE_SIZE = 7;
	private const int MAGIC_TIME_NUMBER = 100; // at least have 100 mili seconds to add new hit
	
	public GameObject skillEffectFirePrefab;
	public GameObject skillEffectWaterPrefab;
	public GameObject skillEffectWoodPrefab;
	public GameObject skillEffectStonePrefab;
	public GameObject skillEffectMetalPrefab;
	public GameObject skillEffectBlackPrefab;
	public GameObject skillEffectWhitePrefab; // white magic
	
	/// <summary>
	/// Holds the oldest type at the front. AddType and AddTypeEx keep it at QUEUE_SIZE entries or
	/// fewer by dropping the oldest first.
	/// </summary>
	private Queue _queue;
	private ArrayList _skills;
	private int[] _tempArray;
	/// <summary>
	/// Starts at DateTime.MinValue, so the first AddTypeEx call always passes the time check.
	/// </summary>
	private DateTime _lastAddTime;
	
	private static SkillManager _instance; 
	
	// Use this for initialization
	void Start () {
		_instance = this;
		_tempArray = new int[QUEUE_SIZE];
	}
	
	// Update is called once per frame
	#region UnityHandler
	void Update () {
	}
	#endregion
	
	#region SelfMethod
	public static SkillManager GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// Runs only once: a later call finds the queue already created and returns. Each skill n fits
	/// when the two newest types are both n. The add and check methods read _queue and _skills, so
	/// they throw a null reference until this has run.
	/// </summary>
	public void InitSkill() {
		if ( _queue != null )
			return;
		_queue = new Queue();
		_skills = new ArrayList();
		_skills.Add(new Skill(1,2,new int[]{1,1}));
		_skills.Add(new Skill(2,2,new int[]{2,2}));
		_skills.Add(new Skill(3,2,new int[]{3,3}));
		_skills.Add(new Skill(4,2,new int[]{4,4}));
		_skills.Add(new Skill(5,2,new int[]{5,5}));
		_skills.Add(new Skill(6,2,new int[]{6,6}));
		_skills.Add(new Skill(7,2,new int[]{7,7}));
	}
	
	/// <summary>
	/// Rejects a type that arrives within MAGIC_TIME_NUMBER ms of the last accepted one, leaving
	/// the queue untouched. A rejection does not move _lastAddTime, so the wait counts from the
	/// last accepted type. Unlike AddType, this method only reports whether some skill now fits and
	/// spawns no effect.
	/// </summary>
	public bool AddTypeEx( int type ) {
		// time at least the diff is over a reasonable limit
		DateTime now = DateTime.Now;
		if ( now.Subtract(_lastAddTime).TotalMilliseconds < MAGIC_TIME_NUMBER )
			return false;
		
		// update last time
		_lastAddTime = now;
		
		if ( _queue.Count >= QUEUE_SIZE ) {
			_queue.Dequeue();
		}
		_queue.Enqueue( type );
		
		DisplayQueue();
		return CheckSkillsEx();
	}
	
	/// <summary>
	/// Has no time check, and it invokes every skill that fits, not only the first.
	/// </summary>
	public void AddType( int type ) {
		if ( _queue.Count >= QUEUE_SIZE ) {
			_queue.Dequeue();
		}
		_queue.Enqueue( type );
		
		DisplayQueue();
		
		CheckSkills();
	}

	public void DisplayQueue() {
		string text = "";
		foreach ( int i in _queue ) {
			text += i + " ";
		}
		Debug.Log( "SkillManager queue: " + text );
	}
	
	public bool CheckSkillsEx() {
		
		foreach ( Skill s in _skills ) {
			if ( s.IsFit(_queue) ) {
				return true;
			}
		}
		return false;
	}
	
	public void CheckSkills() {
		
		foreach ( Skill s in _skills ) {
			if ( s.IsFit(_queue) ) {
				InvokeSkill( s.GetSkillID() );
			}
		}
	}
	
	/// <summary>
	/// Counts how many equal types end the queue. Example: a queue of 2 5 5 5 gives 3, and 4 4 1
	/// gives 1. An empty queue also gives 1.
	/// </summary>
	public int GetRepeatCount () {
		
		int count = 1; // at least 1
		
		if ( _queue.Count <= 0 )
		{
			return count;
		}
		
		int count2 = 0;
		foreach ( int i in _queue ) {
			_tempArray[count2] = i;
			count2++;
		}
		
		// last
		int last = _tempArray[_queue.Count-1];
		count2 = _queue.Count - 2;
		for ( ;count2>=0 ; count2-- ) {
			if ( _tempArray[count2] != last ) {
				break;
			}
			count++;
		}
		
		return count;
	}
	
	/// <summary>
	/// An ID outside 1–7, or a prefab left unassigned in the Inspector, spawns nothing. Otherwise
	/// the effect becomes a child of this manager's transform.
	/// </summary>
	public void InvokeSkill(int skillID) {
		GameObject prefab = null;
		switch ( skillID ) {
		case 1: prefab = skillEffectFirePrefab; break;
		case 2: prefab = skillEffectWaterPrefab; break;
		case 3: prefab = skillEffectWoodPrefab; break;
		case 4: prefab = skillEffectStonePrefab; break;
		case 5: prefab = skillEffectMetalPrefab; break;
		case 6: prefab = skillEffectBlackPrefab; break;
		case 7: prefab = skillEffectWhitePrefab; break;
		}
		if ( prefab == null )
			return;
		GameObject effect = (GameObject)Instantiate( prefab );
		effect.transform.parent = transform;
	}
	#endregion
	
	#region InnerClasses
	class Skill 
	{
		private int _skillID;

		private int _typeCount;
		private int[] _skillTypes;
		
		private int[] _tempArray;
		
		/// <summary>
		/// Only the first count values of arr are copied into arrays of QUEUE_SIZE slots, so count
		/// may not exceed arr's length or QUEUE_SIZE.
		/// </summary>
		public Skill(int skillID, int count, params int[] arr) {
			_skillID = skillID;
			_typeCount = count;
			
			_skillTypes = new int[QUEUE_SIZE];
			_tempArray = new int[QUEUE_SIZE];
			for ( int i = 0; i < count; i++ ) {
				_skillTypes[i] = arr[i];
			}
		}
		
		/// <summary>
		/// _skillTypes[0] is compared with the newest entry, [1] with the entry before it, and so
		/// on. Example: types {1, 3} with count 2 fit a queue ending 3 1, but not one ending 1 3.
		/// </summary>
		public bool IsFit( Queue queue ) {
			if ( queue.Count < _typeCount )
				return false;

			int index = 0;
			
			int count = 0;
			foreach ( int i in queue ) {
				_tempArray[count] = i;
				count++;
			}
			
			count = queue.Count - 1;
			for ( ; count >=0; count-- ) {
				if ( _tempArray[count] != _skillTypes[index] ) {
					return false;
				}
				index++;
				if ( index == _typeCount ) {
					return true;
				}
			}
			return false;
		}
		
		public int GetSkillID() {
			return _skillID;
		}
	}
	#endregion
}
