using UnityEngine;
#pragma warning disable 168

/// <summary>
/// Tether a target to a camera or weight them by their numerical value. Position is blurred by a certain amount of previous frames.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Camera/WeightedFollowCamera")]
public class WeightedFollowCamera : MonoBehaviour
{    
    public float bearingAngle;
	public CameraTarget[] targets;    
	public bool useFixedUpdate;
	
	[System.Serializable]
	public class CameraTarget
	{		
		public Transform 	transform;
		public float		weight 		= 1;
		
		public CameraTarget(Transform transform, float weight)
		{
			this.transform = transform;
			this.weight = weight;
		}
	}
    
    public float declinationAngle    	= 40;
    public float dollyMin            	= 10;
    public int cameraSmoothing       	= 5;
    
    private Vector3[] orbitPositionValues;
    private Vector3 orbitPosition    	= new Vector3();

    #region Public Methods

    /// <summary>
    /// Should be used when changing 'bearingAngle' or 'declinationAngle'. Because camera movement is blurred by previous frames, using Recenter will offset camera blur by using the targets current position rather than those previos positions defined by weighted average.
    /// </summary>
    public void Recenter()
    {                
        orbitPositionValues = null;
        TranslateCamera();
    }

	public void TargetAdd(Transform target, float weight)
	{
		// A transform already present is ignored, keeping its original weight.
		if(bbArrayUtility<CameraTarget>.FindIndex(targets, item => item.transform == target) >= 0)
		{
			return;
		}
			
		targets = bbArrayUtility<CameraTarget>.Appended(targets, new CameraTarget(target, weight));
	}
	
	public void TargetRemove(Transform target)
	{
		targets = bbArrayUtility<CameraTarget>.RemovedAll(targets, item => item.transform == target);
	}
    #endregion

    #region Unity Messages    
        
    void FixedUpdate()
    {
		if(useFixedUpdate)
		{
			TranslateCamera();
		}
    }
	
    void Update()
    {
		if(!useFixedUpdate)
		{
			TranslateCamera();	
		}
    }
    
    #endregion

    #region Private Methods

    private void TranslateCamera()
    {
		// With no targets the camera is left where it is.
		if(targets.Length < 1)
		{
			return;
		}
		
		Vector3 v = new Vector3(0, 0, 0);
		float d = 0;
		foreach(CameraTarget target in targets)
		{
			v += target.transform.position * target.weight;
			d += target.weight;
		}
		
		// When the weights sum to zero the sum is used unaveraged rather than divided by zero.
		if(d != 0)
		{
			// Weights 1 and 3 at x=0 and x=4 give x=3.
			v *= 1 / d;
		}
		
		// Averages over the last cameraSmoothing samples, so the camera lags moving targets by a
		// few frames.
		orbitPositionValues = bbStatsUtility.AppendedAverage(out orbitPosition, orbitPositionValues, v, cameraSmoothing);
				
        Quaternion r = Quaternion.Euler(declinationAngle, bearingAngle, 0);
        Vector3 n = r * -Vector3.forward;

        transform.rotation = r;

        // The camera sits dollyMin behind the averaged point along the view direction.
        Vector3 p = orbitPosition + n * dollyMin;

        transform.position = p;
    }
    
    #endregion    
}
