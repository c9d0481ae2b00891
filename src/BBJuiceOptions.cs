using UnityEngine;
using System;
using System.Collections.Generic;//List

/// <summary>
/// absolute holds the constructor's seconds flag. When true, time is seconds into the juice; when
/// false, it is a fraction of the juice.
/// </summary>
public class BBJuiceEvent{
	public float time ;
	public BBJuice.JuiceCallback callback;
	public bool absolute ;
	public BBJuiceEvent(float time , BBJuice.JuiceCallback callback , bool seconds){
		this.time = time ;
		this.callback = callback ;
		this.absolute = seconds ;
	}
}

public class BBMath{

	/// <summary>
	/// NaN, usually from a zero division, becomes 0, so the Lerps return their start value instead
	/// of spreading NaN.
	/// </summary>
	public static float safe_time(float t){
		if(float.IsNaN(t)){
			Debug.LogWarning("BBMath::Lerp : NaN time detected, check for zero divisions");
			return 0.0f;
		}
		return t ;
	}
	
	/// <summary>
	/// t is not clamped, so values outside 0..1 extrapolate past start or end.
	/// </summary>
	public static float Lerp(float start , float end, float t){
		return start + (end-start)*safe_time(t);
	}
	public static Vector2 Lerp(Vector2 start , Vector2 end, float t){
		return start + (end-start)*safe_time(t);
	}
	public static Vector3 Lerp(Vector3 start , Vector3 end, float t){
		return start + (end-start)*safe_time(t);
	}
	public static Vector4 Lerp(Vector4 start , Vector4 end, float t){
		return start + (end-start)*safe_time(t);
	}
	public static Color Lerp(Color start , Color end, float t){
		return start + (end-start)*safe_time(t);
	}
	/// <summary>
	/// Each component is blended on its own, and the result is not renormalised.
	/// </summary>
	public static Quaternion Lerp(Quaternion start , Quaternion end, float t){
		float tempT = safe_time(t);
		return new Quaternion(start.x + ((end.x-start.x)*tempT) , start.y + ((end.y-start.y)*tempT) , start.z + ((end.z-start.z)*tempT) , start.w + ((end.w-start.w)*tempT));
	}
	/// <summary>
	/// Projects testPoint onto the unbounded line through p1 and p2, with U = dot(testPoint - p1,
	/// p2 - p1) / |p2 - p1|². For p1 (0,0,0), p2 (2,0,0) and test (1,5,0), U = 2/4 = 0.5 and the
	/// result is (1,0,0). Coincident p1 and p2 give 0/0, which safe_time turns into p1 with a
	/// warning.
	/// </summary>
	public static Vector3 LinePointIntersection(Vector3 p1, Vector3 p2, Vector3 testPoint){	
		float LineMag = Vector3.Distance(p1,p2);	
		float U = (((testPoint.x - p1.x) * (p2.x - p1.x)) +((testPoint.y - p1.y) * (p2.y - p1.y)) +((testPoint.z - p1.z) * (p2.z - p1.z))) / (LineMag * LineMag);
		return BBMath.Lerp(p1,p2,U);	
	}
	/// <summary>
	/// Same projection, with U clamped to 0..1 so the result stays on the segment. Test (3,5,0)
	/// with the points above gives U 1.5, which clamps to 1 and returns p2.
	/// </summary>
	public static Vector3 LinePointIntersectionClamped(Vector3 p1, Vector3 p2, Vector3 testPoint){	
		float LineMag = Vector3.Distance(p1,p2);	
		float U = Mathf.Clamp01((((testPoint.x - p1.x) * (p2.x - p1.x)) +((testPoint.y - p1.y) * (p2.y - p1.y)) +((testPoint.z - p1.z) * (p2.z - p1.z))) / (LineMag * LineMag));
		return BBMath.Lerp(p1,p2,U);	
	}
} 

[System.Serializable]
public class BBCurve{
	public string name ;
	[Curve(0, 1 ,1 ,-1)]
	public AnimationCurve curve ;
}

/// <summary>
/// Fluent options where every setter returns this. The Callback*, ExtraJuice and Tween* appenders
/// add to a delegate chain. Halt, Tween(JuiceTween), Tween(BBTweenType) and the timing setters
/// replace the previous value instead.
/// </summary>
public class BBJuiceOptions {
	
	public delegate float BBJuiceDelayLoopFunction(int loopCount);

	public float 				delay ;
	public float 				delayEnd;
	public float 				delayLoop ;
	public BBJuiceDelayLoopFunction		delayLoopFunction;
	public float				time ;
	public BBJuiceLoopType 		loopType;
	public BBJuice.JuiceCallback	callbackDelay;
	public BBJuice.JuiceCallback  	callbackStart;
	public BBJuice.JuiceCallback  	callbackDelayEnd;
	public BBJuice.JuiceCallback  	callbackEnd;
	public BBJuice.JuiceCallback  	callbackLoop;
	public BBJuice.JuiceHalt		halt;
	public List<BBJuiceEvent>		events ;
	public BBJuice.JuiceTween 	tween ;
	public BBJuice.JuiceTime 		timeFunction;
	public BBJuice.JuiceFunction  	extraJuice;
	public BBJuice.JuiceWait 		wait ;
	public Space				space;
	public string 				identifier;
	public bool				stopAllJuices;
	public string				skipIdentifier;
	public bool				skipAllJuices;
	public string				stopIdentifier;
	public int					loops;

	//Tween Additions
	public AnimationCurve curve ;

	/// <summary>
	/// Defaults are run once, a linear tween, world space, the update wait and DefaultTimeDelta.
	/// callbackDelayEnd, halt, events, delayLoopFunction and identifier stay null until set.
	/// </summary>
	public BBJuiceOptions(){
		delay = 0 ;
		delayEnd = 0 ;
		delayLoop = 0 ;
		time = 0 ;
		loops = -1 ;
		loopType = BBJuiceLoopType.RunOnce;
		callbackDelay = null ;
		callbackEnd = null ;
		callbackStart = null ;
		callbackLoop = null ;
		tween = new BBJuice.JuiceTween(BBJuice.TweenLinear);
		stopAllJuices = false;
		stopIdentifier = null;
		skipAllJuices = false;
		skipIdentifier = null;
		space = Space.World;
		timeFunction =  BBJuice.DefaultTimeDelta;
		wait = new BBJuice.JuiceWait(BBJuice.WaitDelta);
		extraJuice = null ;
	}
	
	/// <summary>
	/// Sets the delay of the juice, how long to wait before any juicing takes place.
	/// </summary>
	/// <param name="delay">Delay.</param>
	public BBJuiceOptions Delay(float delay){
		this.delay = delay ;
		return this;
	}
	/// <summary>
	/// Sets the end delay, how long to wait after the juicing is done before executing the end callbacks and setting isPlaying = false.
	/// </summary>
	/// <param name="delayEnd">Seconds.</param>
	public BBJuiceOptions DelayEnd(float delayEnd){
		this.delayEnd = delayEnd ;
		return this;
	}
	/// <summary>
	/// How long to wait before proceeding through each loop.
	/// </summary>
	/// <param name="delayLoop">Loop delay.</param>
	public BBJuiceOptions DelayLoop(float delayLoop){
		this.delayLoop = delayLoop;
		return this ;
	}
	
	/// <summary>
	/// Stored apart from the fixed delayLoop; setting one does not clear the other.
	/// </summary>
	public BBJuiceOptions DelayLoop(BBJuiceDelayLoopFunction delayLoopFunction){
		this.delayLoopFunction = delayLoopFunction ;
		return this;
	}
	/// <summary>
	/// Sets a callback that will be called once at the start of the delay.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions CallbackDelay (BBJuice.JuiceCallback callback){
		// += on a null field simply stores the callback. Calling again keeps both callbacks, and
		// they run in the order added.
		this.callbackDelay += callback;
		return this ;
	}
	/// <summary>
	/// Sets a callback that will be called inbetween loops, going: Delay -> OnComplete -> LoopDelay -> OnLoopComplete -> LoopDelay -> OnLoopComplete -> LoopDelay -> OnComplete -> DelayEnd
	/// </summary>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions CallbackLoop(BBJuice.JuiceCallback callback){
		this.callbackLoop += callback;
		return this ;
	}
	/// <summary>
	/// Sets a callback that is called when the juicing is done.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions CallbackEnd(BBJuice.JuiceCallback callback){
		this.callbackEnd += callback ;
		return this ;
	}
	/// <summary>
	/// Sets a callback that gets called when the DelayEnd number of seconds is done.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions CallbackDelayEnd(BBJuice.JuiceCallback callback){
		this.callbackDelayEnd += callback;
		return this;
	}
	/// <summary>
	/// Sets a callback that gets called at the very beginning of the juice, before the delaying.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions CallbackStart(BBJuice.JuiceCallback callback){
		this.callbackStart += callback ;
		return this ;
	}
	/// <summary>
	/// Sets a function that gets called every frame alongside the juicing.
	/// <note>For example when using a juice to move something around, you could use this to express how the target makes some foot steps noise or particles emmission while in motion.
	/// </summary>
	/// <param name="juice">Juice.</param>
	public BBJuiceOptions ExtraJuice(BBJuice.JuiceFunction juice){
		this.extraJuice += juice;
		return this;
	}
	/// <summary>
	/// Sets a callback based on a time relative to the juice, so an alpha value of .5 would be fired when the juice finishes half way which changes depending on the delay and time a juice has.
	/// </summary>
	/// <returns>The event.</returns>
	/// <param name="eventAlpha">Event alpha.</param>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions EventRelative(float eventAlpha , BBJuice.JuiceCallback callback){
		// The list exists only once an event is added, so events stays null for a juice without
		// any. Events keep insertion order, not time order.
		if(events == null){
			events = new List<BBJuiceEvent>();
		}
		events.Add(new BBJuiceEvent(eventAlpha,callback,false));
		return this;
	}
	/// <summary>
	/// Sets a callback based on the time into the juice, so an alpha value of .5 would be fired .5 of a second into the juice.
	/// </summary>
	/// <returns>The event.</returns>
	/// <param name="eventTime">Event time.</param>
	/// <param name="callback">Callback.</param>
	public BBJuiceOptions EventAbsolute(float eventTime ,BBJuice.JuiceCallback callback){
		if(events == null){
			events = new List<BBJuiceEvent>();
		}
		events.Add(new BBJuiceEvent(eventTime,callback,true));
		return this;
	}
	/// <summary>
	/// Sets the identifier to "identifier".
	/// </summary>
	/// <param name="identifier">What we will now use to identify this juice instance in future calls.</param>
	public BBJuiceOptions Identifier(string identifier){
		this.identifier = identifier;
		return this ;
	}
	/// <summary>
	/// Stops every juice.
	/// </summary>
	public BBJuiceOptions Stop(){
		stopAllJuices = true ;
		return this ;
	}
	/// <summary>
	/// Stops every juice that has the same identifier
	/// </summary>
	/// <param name="identifier">Identifier.</param>
	public BBJuiceOptions Stop(string identifier){
		// Sets stopAllJuices just as Stop() does; stopIdentifier is the only difference.
		stopAllJuices = true ;
		stopIdentifier = identifier;
		return this;
	}
	/// <summary>
	/// Stops every juice and applies an identifier.
	/// </summary>
	/// <param name="identifier">Identifier.</param>
	public BBJuiceOptions Single(string identifier){
		// identifier and stopIdentifier receive the same value.
		this.identifier = identifier;
		stopAllJuices = true ;
		stopIdentifier = identifier ;
		return this;
	}
	/// <summary>
	/// When this juice finishes all juices will be halted :(
	/// </summary>
	public BBJuiceOptions Skip(){
		skipAllJuices = true;
		return this;
	}
	/// <summary>
	/// Sets a halt function, when this functions returns false the juicing will be halted.
	/// </summary>
	/// <param name="halt">Halt.</param>
	public BBJuiceOptions Halt(BBJuice.JuiceHalt halt){
		this.halt = halt ;
		return this;
	}
	/// <summary>
	/// When this juice finishes all juices of the same identifier will be halted :(
	/// </summary>
	public BBJuiceOptions Skip(string identifier){
		skipAllJuices = true;
		skipIdentifier = identifier;
		return this;
	}
	/// <summary>
	/// Sets the loop type to loop.
	/// </summary>
	public BBJuiceOptions Loop(){
		// Leaves loops unchanged. It stays -1 from the constructor unless Loop(int) or
		// PingPong(int) set it.
		loopType = BBJuiceLoopType.Loop;
		return this;
	}
	/// <summary>
	/// Sets the loop type to pingpong.
	/// </summary>
	public BBJuiceOptions PingPong(){
		loopType = BBJuiceLoopType.PingPong;
		return this;
	}
	public BBJuiceOptions Loop(int loops){
		loopType = BBJuiceLoopType.Loop;
		this.loops = loops;
		return this;
	}
	public BBJuiceOptions PingPong(int loops){
		loopType = BBJuiceLoopType.PingPong;
		this.loops = loops;
		return this;
	}
	/// <summary>
	/// loops is left as it was.
	/// </summary>
	public BBJuiceOptions RunOnce(){
		loopType = BBJuiceLoopType.RunOnce;
		return this;
	}
	/// <summary>
	/// Clears the tweens that have been appended to this juice.
	/// </summary>
	/// <returns>The tween.</returns>
	public BBJuiceOptions ClearTween(){
		// Resets to the constructor's single linear tween, dropping everything appended since.
		tween = new BBJuice.JuiceTween(BBJuice.TweenLinear) ;
		return this ;
	}
	/// <summary>
	/// Since the juices onupdate method takes an alpha value in, you may want that alpha to be non-linear , you can use this to feed BBJuicecurve functions.
	/// </summary>
	/// <returns>The tween.</returns>
	/// <param name="tween">Tween.</param>
	public BBJuiceOptions Tween(BBJuice.JuiceTween tween){
		this.tween = tween ;
		return this;
	}
	public BBJuiceOptions Tween(string animationCurve){
		Debug.Log("Not Applicable Yet");
		return this ;
	}


	/// <summary>
	/// Appends to the chain instead of replacing it, so the constructor's linear tween stays first.
	/// On invocation every function in the chain runs on the same ref alpha, and the call returns
	/// only the last result.
	/// </summary>
	public BBJuiceOptions TweenLinear(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenLinear);
		return this;
	}
	public BBJuiceOptions	TweenSmoothStep(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenSmoothStep);
		return this ;
	}
	public BBJuiceOptions	TweenBackIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBackIn);
		return this;
	}
	public BBJuiceOptions TweenBackOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBackOut);
		return this;
	}
	public BBJuiceOptions TweenBackInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBackInOut);
		return this;
	}
	public BBJuiceOptions TweenBounceOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBounceOut);
		return this;
	}
	public BBJuiceOptions TweenBounceIn(){
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBounceIn);
		return this;
	}
	public BBJuiceOptions TweenBounceInOut(){
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenBounceInOut);
		return this;
	}
	public BBJuiceOptions TweenCircIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCircIn);
		return this;
	}
	public BBJuiceOptions TweenCircOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCircOut);
		return this;
	}
	public BBJuiceOptions TweenCircInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCircInOut);
		return this;
	}
	public BBJuiceOptions TweenCubicIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCubicIn);
		return this;
	}
	public BBJuiceOptions TweenCubicOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCubicOut);
		return this;
	}
	public BBJuiceOptions TweenCubicInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenCubicInOut);
		return this;
	}
	public BBJuiceOptions TweenElasticIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenElasticIn);
		return this;
	}
	public BBJuiceOptions TweenElasticOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenElasticOut);
		return this;
	}
	public BBJuiceOptions TweenElasticInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenElasticInOut);
		return this;
	}
	public BBJuiceOptions TweenExpoIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenExpoIn);
		return this;
	}
	public BBJuiceOptions TweenExpoOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenExpoOut);
		return this;
	}
	public BBJuiceOptions TweenExpoInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenExpoInOut);
		return this;
	}
	public BBJuiceOptions TweenQuadIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuadIn);
		return this;
	}
	public BBJuiceOptions TweenQuadOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuadOut);
		return this;
	}
	public BBJuiceOptions TweenQuadInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuadInOut);
		return this;
	}
	public BBJuiceOptions TweenQuartIn(){
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuartIn);
		return this;
	}
	public BBJuiceOptions TweenQuartOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuartOut);
		return this;
	}
	public BBJuiceOptions TweenQuartInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuartInOut);
		return this;
	}
	public BBJuiceOptions TweenQuintIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuintIn);
		return this;
	}
	public BBJuiceOptions TweenQuintOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuintOut);
		return this;
	}
	public BBJuiceOptions TweenQuintInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenQuintInOut);
		return this;
	}
	public BBJuiceOptions TweenSineIn(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenSineIn);
		return this;
	}
	public BBJuiceOptions TweenSineOut(){
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenSineOut);
		return this;
	}
	public BBJuiceOptions TweenSineInOut(){ 
		this.tween += new BBJuice.JuiceTween(BBJuice.TweenSineInOut);
		return this;
	}

	/// <summary>
	/// There is only one curve field. A second call replaces the curve that every TweenCurve entry
	/// already in the chain evaluates.
	/// </summary>
	public BBJuiceOptions TweenAnimationCurve(AnimationCurve curve){
		this.tween += new BBJuice.JuiceTween(TweenCurve) ;
		this.curve = curve;
		return this ;
	}
	public BBJuiceOptions TweenAnimationCurve(string curveName){
		TweenAnimationCurve(BBJuice.GetCurve(curveName));
		return this;
	}

	/// <summary>
	/// Replaces the whole chain, unlike the Tween* appenders.
	/// </summary>
	public BBJuiceOptions Tween(BBTweenType tweenType){
		tween = BBJuice.GetTween(tweenType);
		return this;
	}
	/// <summary>
	/// Reads curve when the tween runs, not when it was appended.
	/// </summary>
	private float TweenCurve(ref float alphaValue){
		return curve.Evaluate(alphaValue);
	}

	/// <summary>
	/// Determines how the vector3 of space is used by transform functions by juice.
	/// </summary>
	/// <param name="space">Space.</param>
	public BBJuiceOptions UseSpace(Space space){
		this.space = space;
		return this ;
	}
	/// <summary>
	/// Uses local positions, scales and rotations when using transform functions in juices.
	/// </summary>
	public BBJuiceOptions UseLocalSpace(){
		space = Space.Self;
		return this;
	}
	/// <summary>
	/// Uses world positions, scales and rotations when using transform functions in juices.
	/// </summary>
	public BBJuiceOptions UseWorldSpace() {
		space = Space.World;
		return this;
	}
	
	/// <summary>
	/// Calls the juice every update with a delta time, delta updates are used for monsters vs time updates that are based on real time passed since last update called.
	/// </summary>
	public BBJuiceOptions WaitDelta(){
		wait = new BBJuice.JuiceWait(BBJuice.WaitDelta);
		return this ;
	}
	/// <summary>
	/// Calls the juice every lateupdate with a delta time, this is how BBJuice decides to time juices as whole if all juices are called from this update time.
	/// </summary>
	public BBJuiceOptions WaitLateDelta(){
		wait = new BBJuice.JuiceWait(BBJuice.WaitLateDelta);
		return this;
	}
	/// <summary>
	/// Calls the juice every fixed update with a delta time, use this for any juices that will be reacting to physics calculations, maybe juicing the size of force that is applied to an object.
	/// </summary>
	public BBJuiceOptions WaitFixedDelta(){
		wait = new BBJuice.JuiceWait(BBJuice.WaitFixedDelta);
		return this;
	}
	
	/// <summary>
	/// Makes the juice timed based on the resulting time of a call to the update loop.
	/// </summary>
	public BBJuiceOptions DeltaTime(){
		timeFunction = new BBJuice.JuiceTime(BBJuice.TimeDelta);
		return this;
	}
	/// <summary>
	/// Makes the juice timed based on the resulting time of a call to the fixedupdate loop.
	/// </summary>
	public BBJuiceOptions FixedTime(){
		timeFunction = new BBJuice.JuiceTime (BBJuice.TimeFixedDelta);
		return this;
	}
	/// <summary>
	/// Makes the juice timed based on Time.realTimesSinceStartup, this stops juices being affected by Time.timeScale
	/// </summary>
	public BBJuiceOptions RealTime(){
		timeFunction = new BBJuice.JuiceTime (BBJuice.TimeRealTimeDelta);
		return this;
	}
	/// <summary>
	/// Calls the juice every fixed update with a deltaTime. Useful for reacting to physical changes in the game.
	/// </summary>
	public BBJuiceOptions UseFixedUpdate(){
		// Sets the time source and the wait together; FixedTime alone would leave the wait on
		// update. The two calls touch separate fields, so their order does not matter.
		this.FixedTime();
		this.WaitFixedDelta();
		return this;
	}
	/// <summary>
	/// Calls the juice every update with a deltaTime.
	/// </summary>
	public BBJuiceOptions UseDeltaTimeUpdate(){
		this.DeltaTime();
		this.WaitDelta();
		return this;
	}
	/// <summary>
	/// Calls the juice every update with a realTime value, useful when you want to use juices to run through a menu screen that may or may not be pausing the game.
	/// </summary>
	public BBJuiceOptions UseRealTimeUpdate(){
		// Only the time source differs from UseDeltaTimeUpdate; the wait stays on update.
		this.RealTime();
		this.WaitDelta();
		return this;
	}
	
	/// <summary>
	/// Calls the juices every late update with a deltaTime.
	/// </summary>
	public BBJuiceOptions UseLateUpdate(){
		// Uses delta time, but steps on late update instead of update.
		this.DeltaTime();
		this.WaitLateDelta();
		return this;
	}
}
