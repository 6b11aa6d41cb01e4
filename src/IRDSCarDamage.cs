/*
 * Dents a vehicle's render meshes, mesh colliders and child transforms when a collision's averaged
 * force passes a threshold, and eases them back toward their starting shape while repair is
 * requested. Start captures each target's original vertices or local pose into arrays kept in
 * index step with meshFilters, meshColliders and damageTransforms. OnCollisionEnter averages
 * contact forces, adds to totalDamage, pushes every target through OnMeshForce and
 * OnTransformForce, then may play a crash sound. OnCollisionStay drives the scrape volume and
 * sparks for sliding contacts. Update lowers the scrape volume every frame and, while repairNeeded
 * is set, runs the repair methods until none reports remaining difference.
 */
using UnityEngine;


public class IRDSCarDamage : MonoBehaviour {

	
	/// <summary>
	/// While true, Update moves every target a step toward its snapshot each frame; Update clears
	/// it only after a pass in which no mesh, collider or transform is still farther than
	/// repairDelta from its original.
	/// </summary>
	public bool repairNeeded;

	/// <summary>
	/// OnCollisionEnter compares squared values, so minForce 2 means the averaged force's
	/// sqrMagnitude must exceed 4 before anything deforms.
	/// </summary>
	public float minForce = 0.0f;
	public Transform optionalMeshRoot;
	public MeshCollider[] optionalColliders;
	public Transform[] optionalTransforms;
	MeshFilter[] meshFilters;
	MeshCollider[] meshColliders;
	Transform[] damageTransforms;
	/// <summary>
	/// One entry per meshFilters element, same index; the captured vertices are the clamp origin in
	/// OnMeshForce and the target in onMeshRepair.
	/// </summary>
	MeshSnapshot[] meshSnapshots;
	MeshSnapshot[] colliderSnapshots;
	Vector3[] originalPositions;
	Vector3[] originalAngles;
	/// <summary>
	/// Largest distance a vertex or transform may drift from its original. OnMeshForce skips the
	/// vertex cap when this is zero or less, but OnTransformForce always applies it, so zero keeps
	/// transforms at their original position.
	/// </summary>
	public float maxMoveDelta = 1.0f;
	public float maxNoiseDeform = 0.05f;
	public float yForceDamp = 0.1f;
	/// <summary>
	/// Falloff radius, in the target's local units: displacement is full at the impact point and
	/// drops linearly to zero at this distance.
	/// </summary>
	public float demolitionRange = 0.5f;
	public float maxRotationDelta = 0.1f;
	/// <summary>
	/// Used twice: as the per-frame Slerp fraction during repair and as the distance under which a
	/// value snaps exactly to its original.
	/// </summary>
	public float repairDelta = 0.05f;

	
	/// <summary>
	/// Squared contact speed is divided by these to size the legacy sparks, then clamped by
	/// maxMaxSize and maxMaxEnergy.
	/// </summary>
	public float maxParticleSizeFactor = 5000.0f;	
	public float maxParticleEnergyFactor = 5000.0f;
	public float maxMaxEnergy = 0.75f;
	public float maxMaxSize = 0.1f;
	public ParticleEmitter sparksEmitter;

	public float sparksTime = 0.1f;
	/// <summary>
	/// Shared across all contacts and frames, so sparks fire at most once per sparksTime seconds.
	/// </summary>
	public float lastSparksTime;



	Transform cachedTransform;

	/// <summary>
	/// Full width of the box each damage transform may move within around its original local
	/// position; the default 0 clamps that axis to the original value, so with defaults transforms
	/// do not translate.
	/// </summary>
	public float boundsX = 0.0f;
	public float boundsZ = 0.0f;
	public float boundsY = 0.0f;
	IRDSSoundController soundController;

	float elapsedTime = 0.0f;

	
	public bool disableDamage = false;

	/// <summary>
	/// Sum of the squared averaged force of every damaging hit; reset to zero when repair
	/// completes.
	/// </summary>
	public float totalDamage  = 0.0f;

	public bool GetRepair(){
		return repairNeeded;
	}
	public void SetRepair(bool Value){
		this.repairNeeded = Value;
	}

	public float GetMaxMoveDelta(){
		return maxMoveDelta;
	}
	public void SetMaxMoveDelta(float Value){
		this.maxMoveDelta = Value;
	}

	public float GetMaxNoiseDeform(){
		return maxNoiseDeform;
	}
	public void SetMaxNoiseDeform(float Value){
		this.maxNoiseDeform = Value;
	}

	public float GetYForceDamp(){
		return yForceDamp;
	}
	public void SetYForceDamp(float Value){
		this.yForceDamp = Value;
	}

	public float GetDemolutionRange(){
		return demolitionRange;
	}
	public void SetDemolutionRange(float Value){
		this.demolitionRange = Value;
	}

	public float GetMaxRotationDelta(){
		return maxRotationDelta;
	}
	public void SetMaxRotationDelta(float Value){
		this.maxRotationDelta = Value;
	}

	public float GetMinForce(){
		return minForce;
	}
	public void SetMinForce(float Value){
		this.minForce = Value;
	}

	public float GetRepairDelta(){
		return repairDelta;
	}
	public void SetRepairDelta(float Value){
		this.repairDelta = Value;
	}

	public Transform GetOptionalMeshList(){
		return optionalMeshRoot;
	}
	public void SetOptionalMeshList(Transform Value){
		this.optionalMeshRoot = Value;
	}

	public MeshCollider[] GetOptionalColliderList(){
		return optionalColliders;
	}
	public void SetOptionalColliderList(MeshCollider[] Value){
		this.optionalColliders = Value;
	}

	public Transform[] GetOptionalTransformList(){
		return optionalTransforms;
	}
	public void SetOptionalTransformList(Transform[] Value){
		this.optionalTransforms = Value;
	}

	/// <summary>
	/// When assigned, OnCollisionStay plays this system instead of the legacy emitter, even if
	/// sparksEmitter is also set.
	/// </summary>
	public ParticleSystem sparksShuriken;
	public float sparksShurikenSpeedFactor = 5000.0f;
	public int minSparkShurikenParticles = 10;
	public int maxSparkShurikenParticles = 100;

	
	void Start () {
		
		
		// Takes the sparks emitter from the scene's skidmarks object: any child emitter whose name
		// contains "Sparks", the last match winning; autodestruct is turned off so the shared
		// emitter object survives after its particles die.
		IRDSSkidmarks skidMarks = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;

		
		if (skidMarks != null) {

            ParticleEmitter[] particles = skidMarks.GetComponentsInChildren<ParticleEmitter>();

			foreach(ParticleEmitter particle in particles){
				if(particle.name.ToString().Contains("Sparks")){
					sparksEmitter = particle;

					ParticleAnimator  particleAnim = sparksEmitter.GetComponent<ParticleAnimator>();
					
					if(particleAnim != null){
						if(particleAnim.autodestruct == true){
							particleAnim.autodestruct = false;
						}
					}
				}
			}
		}


		cachedTransform = transform;
		// Looked up on the hierarchy root and may be null; every use checks for that.
		soundController = cachedTransform.root.GetComponent<IRDSSoundController>();

		if (optionalMeshRoot != null) {
			meshFilters = optionalMeshRoot.GetComponentsInChildren<MeshFilter>();
		} else {
			// GetComponentsInChildren also returns components on this object itself.
			meshFilters = GetComponentsInChildren<MeshFilter>();
		}
		
		meshSnapshots = new MeshSnapshot[meshFilters.Length];

		
		for (int i = 0; i < meshFilters.Length; i++)
		{
			meshSnapshots[i] = new MeshSnapshot();
			// Reading .mesh gives each filter its own mesh instance, so deformation leaves the
			// shared asset untouched; the vertices property returns a copy, so the snapshot does
			// not follow later edits.
			meshSnapshots[i].OriginalVertices = meshFilters[i].mesh.vertices;
		}

		// An optional array is used only when its first element is set; otherwise the children are
		// searched.
		if (optionalColliders != null && optionalColliders.Length > 0 && optionalColliders[0] != null) {
			meshColliders = optionalColliders;
		} else {		
			meshColliders = GetComponentsInChildren<MeshCollider>();
		}
		
		if (meshColliders != null)
		{
			colliderSnapshots = new MeshSnapshot[meshColliders.Length];
			
			for (int i = 0; i < meshColliders.Length; i++)
			{
				colliderSnapshots[i] = new MeshSnapshot();
				colliderSnapshots[i].OriginalVertices = meshColliders[i].sharedMesh.vertices;
				// The snapshot comes from the shared mesh before it is replaced by a clone, so
				// later edits to this collider do not reach other users of the asset.
				meshColliders[i].sharedMesh = Instantiate(meshColliders[i].sharedMesh);
			}
		}

		if (optionalTransforms != null && optionalTransforms.Length > 0 && optionalTransforms[0] != null) {
			damageTransforms = optionalTransforms;
		} else {
			// The fallback list includes this object's own transform, so it can be pushed and
			// repaired too.
			damageTransforms = GetComponentsInChildren<Transform>();
		}
		
		originalPositions = new Vector3[damageTransforms.Length];
		originalAngles = new Vector3[damageTransforms.Length];
		
		for (int i = 0; i < damageTransforms.Length; i++)
		{
			// Null entries are skipped, leaving their snapshot at the zero vector.
			if (damageTransforms[i])
			{
				originalPositions[i] = damageTransforms[i].localPosition;
				originalAngles[i] = damageTransforms[i].localEulerAngles;
			}
		}
	}
	
	
	
	void Update () {

		
		elapsedTime += Time.deltaTime;

		if (Time.timeScale != 0){

			// Falls 0.1 per frame while OnCollisionStay adds 0.11 per sliding contact, so the
			// scrape fades unless contacts keep arriving.
			if (soundController != null) soundController.scratchVolume -= 0.1f;
			
			
			
			if (repairNeeded)
			{
				bool repaired = false;
				bool repairedCollider = false;
				bool repairedTransform = false;
				
				
				for (int i = 0; i < meshFilters.Length; i++)
				{
					if (onMeshRepair(meshFilters[i].mesh, meshFilters[i].transform, meshSnapshots[i].OriginalVertices))
					{
						repaired = true;
					}
				}
				
				
				// A MeshCollider picks up a changed shape only when sharedMesh is reassigned, so
				// each collider mesh is copied into a new Mesh, repaired, and swapped in while the
				// old one is destroyed.
				for (int i = 0; i < meshColliders.Length; i++)
				{
					Mesh mesh = new Mesh();
					mesh.vertices = meshColliders[i].sharedMesh.vertices;
					mesh.triangles = meshColliders[i].sharedMesh.triangles;
					if (onMeshRepair(mesh, meshColliders[i].transform, colliderSnapshots[i].OriginalVertices))
					{
						repairedCollider = true;
					}
					
					Destroy(meshColliders[i].sharedMesh);
					meshColliders[i].sharedMesh = mesh;
				}
				
				
				for (int i = 0; i < damageTransforms.Length; i++)
				{
					if (onTransformRepair(damageTransforms[i], originalPositions[i], originalAngles[i]))
					{
						repairedTransform = true;
					}
				}
				
				// All three groups must report no remaining difference in the same frame before
				// repair is considered finished.
				if (!repaired && !repairedCollider && !repairedTransform)
				{
					repairNeeded = false;
					totalDamage = 0.0f;
				}
			}

			}



	}


	void OnCollisionStay(Collision collision) {
		if (Time.timeScale != 0) {
			if (collision.contacts.Length > 0) {
				for (int i = 0; i < collision.contacts.Length; i++) {
					Vector3 sum = Vector3.zero;
					Collider oc = collision.contacts[i].otherCollider;
					Collider tc = collision.contacts[i].thisCollider;
					
					// Wheel colliders on either side and capsule colliders on this side never
					// scrape.
					if (oc.GetType() != typeof(WheelCollider) && tc.GetType() != typeof(WheelCollider) && tc.GetType() != typeof(CapsuleCollider))
					{
						if (tc.attachedRigidbody)
						{
							// sum ends as this body's contact-point velocity relative to the other
							// body, or to a static surface.
							sum += tc.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
						}
						if (collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null)
						{
							sum -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
						}
						
						
						
						// Near 1 when sliding along the surface and 0 for a head-on hit; a
						// 45-degree approach gives 1 - 0.707 = 0.29, which stays under the 0.5
						// threshold. speedSqr above 3 means relative speed above about 1.73 units
						// per second.
						float dotVelocity = 1 - Mathf.Abs(Vector3.Dot(sum.normalized, collision.contacts[i].normal));
						
						float speedSqr = sum.sqrMagnitude;
						
						if (Mathf.Abs(dotVelocity) > 0.5f && speedSqr > 3)
						{

							if (soundController != null) soundController.scratchVolume += 0.11f;

							if ((Time.time - lastSparksTime) > sparksTime) {


								if(sparksEmitter != null || sparksShuriken != null){
									
									// Sparks face opposite this body's motion relative to the
									// other.
									var sparksRotation = Quaternion.FromToRotation(Vector3.forward, -sum.normalized);
									var sparksPosition = collision.contacts[i].point;
									

									// With defaults, speedSqr 100 gives maxSize 0.02, maxEnergy
									// 0.02 and a forward random velocity of 0.1.
									if(sparksEmitter != null && sparksShuriken == null){
										sparksEmitter.transform.position = sparksPosition;
										sparksEmitter.transform.rotation = sparksRotation;
										sparksEmitter.maxSize = Mathf.Clamp(speedSqr/maxParticleSizeFactor, 0.001f, maxMaxSize );
										sparksEmitter.maxEnergy = Mathf.Clamp(speedSqr / maxParticleEnergyFactor, 0.001f, maxMaxEnergy );
										sparksEmitter.rndVelocity = new Vector3 ((1 - Mathf.Abs(Vector3.Dot(cachedTransform.right, collision.contacts[i].normal))) * 3.0f , (1 - Mathf.Abs(Vector3.Dot(cachedTransform.up, collision.contacts[i].normal))) * 5.0f,Mathf.Clamp(speedSqr / 1000, 0.001f, 10));
										sparksEmitter.Emit();
										
										lastSparksTime = Time.time;
									} else if(sparksShuriken != null) {

										sparksShuriken.transform.position = sparksPosition;
										sparksShuriken.transform.rotation = sparksRotation;
										sparksShuriken.enableEmission = true;
										sparksShuriken.Play(true);

										lastSparksTime = Time.time;
									}

								}
							}
						}
					}
				}
			}
		}
		
	}
	
	
	public void OnCollisionEnter(Collision collision) {
		if (Time.timeScale != 0){

			if (collision.contacts.Length > 0) {

				
				Vector3 localForce = Vector3.zero;
				Vector3 collisionPoint = Vector3.zero;
				int count = 0;
				for (int i = 0; i < collision.contacts.Length; i++)
				{
					Vector3 sum = Vector3.zero;
					Collider oc = collision.contacts[i].otherCollider;
					Collider tc = collision.contacts[i].thisCollider;
					
					// Every qualifying contact adds the same relativeVelocity base; only the
					// factor differs per contact.
					Vector3 force = collision.relativeVelocity;
					
					if (oc.GetType() != typeof(WheelCollider) && tc.GetType() != typeof(WheelCollider))
					{
						if (tc.attachedRigidbody)
						{
							sum += tc.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);


						}
						if (collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null)
						{
							sum -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
						}
						


						float dotVelocity = Vector3.Dot(sum.normalized, collision.contacts[i].normal);

						// Contacts whose normal lies along the car's up axis are damped: a normal
						// straight up gives 0, clamped to yForceDamp (0.1 by default), while a
						// side hit gives 1.
						float factor = Mathf.Clamp((1 - Mathf.Abs(Vector3.Dot((cachedTransform != null ? cachedTransform.up : transform.up), collision.contacts[i].normal))), yForceDamp, 1);
						localForce += force * factor * 0.2f;
						collisionPoint += collision.contacts[i].point;
						count++;
						
						// When the relative velocity does not point along the normal, the point
						// velocity adds extra force and the contact counts twice, weighting it
						// more in the averages.
						if (dotVelocity < 0.1f)
						{
							localForce += sum * factor * 0.01f;
							collisionPoint += collision.contacts[i].point;
							count++;
						}
					}
				}
				
				// The averages are over count entries, not over contacts, since some contacts
				// count twice.
				localForce /= count;
				collisionPoint /= count;
				


				float forceSqr = localForce.sqrMagnitude;



				if (!disableDamage && forceSqr > minForce * minForce)
				{
					totalDamage += forceSqr;
					
					
					
					if (meshFilters != null)
					{
						for (int i = 0; i < meshFilters.Length; i++)
						{
							if (meshFilters[i] != null)
							{
								OnMeshForce(meshFilters[i].mesh, meshFilters[i].transform, collisionPoint, localForce, meshSnapshots[i].OriginalVertices);
							}
						}
					}
					if (meshColliders != null)
					{
						for (int i = 0; i < meshColliders.Length; i++)
						{
							if (meshColliders[i] != null)
							{
								
								
								Mesh mesh = new Mesh();
								mesh.vertices = meshColliders[i].sharedMesh.vertices;
								mesh.triangles = meshColliders[i].sharedMesh.triangles;
								
								OnMeshForce(mesh, meshColliders[i].transform, collisionPoint, localForce, colliderSnapshots[i].OriginalVertices);
								
								Destroy(meshColliders[i].sharedMesh);
								meshColliders[i].sharedMesh = mesh;
							}
						}
					}
					if (damageTransforms != null)
					{
						for (int i = 0; i < damageTransforms.Length; i++)
						{
							if (damageTransforms[i] != null)
							{
								OnTransformForce(damageTransforms[i], collision.contacts, localForce, originalPositions[i], originalAngles[i]);
							}
						}
					}
				}
				
				
				// The crash sound depends only on forceSqr above 1, so it plays even when damage
				// is disabled or below minForce.
				if (forceSqr > 1.0f) CrashSound(collision);
				

			}

		}	  
	}
	
	void CrashSound(Collision collInfo)
	{	  
		if (enabled)
		{
			if (collInfo.contacts.Length > 0)
			{
				float volume;
				
				// Speed sets loudness, impact angle scales it, and the result maps into 0.5 to 1.
				// Relative speed 10 along the normal: 0.8 times 1 gives 0.8, then 0.9.
				volume = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.08f);
				
				volume *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));
				
				volume = ((volume * .5f) + 0.5f);
				
				
				if (soundController != null && soundController.enabled) soundController.Crash(volume);
				
			}
		}
	}
	
	
	public void OnMeshForce(Mesh mesh, Transform thisTransform, Vector3 originPos, Vector3 force, Vector3[] originalVertices)
	{
		Vector3[] vertices = mesh.vertices;
		// Impact point and force are moved into the mesh's local space so vertex distances use the
		// mesh's own units.
		Matrix4x4 invertedTransform = thisTransform.worldToLocalMatrix;

		Vector3 origPos = invertedTransform.MultiplyPoint3x4(originPos);
		Vector3 localForce = invertedTransform.MultiplyVector(force);
		
		// One noise vector per call, added equally to every affected vertex.
		Vector3 noise = Random.onUnitSphere * maxNoiseDeform;
		
		for (int i = 0; i < vertices.Length; i++)
		{
			float dist = (origPos - vertices[i]).sqrMagnitude;
			
			if (dist < demolitionRange * demolitionRange)
			{
				// With demolitionRange 0.5, a vertex 0.25 from the impact receives half of
				// localForce.
				vertices[i] += (((localForce * (demolitionRange - Mathf.Sqrt(dist)) / demolitionRange)) + noise);
				
				Vector3 maxDeformation = vertices[i] - originalVertices[i];
				
				if (maxMoveDelta > 0 && maxDeformation.sqrMagnitude > maxMoveDelta * maxMoveDelta)
				{
					// Pulls the vertex back to maxMoveDelta from its original along the same
					// direction, then adds noise again, so it can end up to maxNoiseDeform past
					// the cap. originalVertices must match the mesh's vertex count and order.
					vertices[i] = originalVertices[i] + (maxDeformation.normalized * maxMoveDelta) + noise;
				}
			}
		}
		
		
		mesh.vertices = vertices;		
		mesh.RecalculateBounds();
	}
	
	
	/// <summary>
	/// Returns the larger of the two rigidbody masses, whichever one exists if only one does, or 1
	/// when neither does.
	/// </summary>
	float UsedMass(Collision collision)
	{
		if (collision.rigidbody)
		{
			if (GetComponent<Rigidbody>())
			{
				if (collision.rigidbody.mass > GetComponent<Rigidbody>().mass)
				{
					return collision.rigidbody.mass;
				}
				else
				{
					return GetComponent<Rigidbody>().mass;
				}
			}
			else
			{
				return collision.rigidbody.mass;
			}
		}
		else
		{
			if (GetComponent<Rigidbody>())
			{
				return GetComponent<Rigidbody>().mass;
			}
			else
			{
				return 1;
			}
		}
	}
	
	
	public void OnTransformForce(Transform thisTransform, ContactPoint[] contacts, Vector3 force, Vector3 orgTransformPosition, Vector3 orgTransformAngle)
	{
		bool somethingMoved = false;
		
		if (!somethingMoved)
		{
			
			// Force is turned into the transform's local axes; contact distance is measured from
			// the transform's pivot.
			Vector3 localForce = thisTransform.InverseTransformDirection(force);
			
			
			// Every contact within range pushes again, so several nearby contacts compound before
			// the clamps below.
			for (int i = 0; i < contacts.Length; i++){


				if(contacts[i].thisCollider.GetType() != typeof(WheelCollider)){

					Vector3 localPoint = thisTransform.InverseTransformPoint(contacts[i].point);
					if (localPoint.magnitude < demolitionRange)
					{



						somethingMoved = true;
						thisTransform.localPosition += (localForce * (demolitionRange - localPoint.magnitude) / demolitionRange);
						
						
						
						float x = Mathf.Clamp(thisTransform.localPosition.x, orgTransformPosition.x - boundsX / 2, orgTransformPosition.x + boundsX / 2);
						float y = Mathf.Clamp(thisTransform.localPosition.y, orgTransformPosition.y - boundsY / 2, orgTransformPosition.y + boundsY / 2);
						float z = Mathf.Clamp(thisTransform.localPosition.z, orgTransformPosition.z - boundsZ / 2, orgTransformPosition.z + boundsZ / 2);
						thisTransform.localPosition = new Vector3(x, y, z);
						
						
						Vector3 maxDeformation = thisTransform.localPosition - orgTransformPosition;
						
						if (maxDeformation.magnitude > maxMoveDelta)
						{
							thisTransform.localPosition = orgTransformPosition + (maxDeformation.normalized * maxMoveDelta);
						}
						
						
						
						
						// The same displacement vector is added to the Euler angles in degrees,
						// then the angle change is capped at maxRotationDelta from the original
						// angles.
						Vector3 tLocalRot = thisTransform.localEulerAngles;
						
						tLocalRot += (localForce * (demolitionRange - localPoint.magnitude) / demolitionRange);
						thisTransform.localEulerAngles = tLocalRot;
						
						
						maxDeformation = tLocalRot - orgTransformAngle;
						
						if (maxDeformation.magnitude > maxRotationDelta)
						{
							thisTransform.localEulerAngles = orgTransformAngle + (maxDeformation.normalized * maxRotationDelta);
						}
						
						
					}
				}
			}
		}
	}
	
	
	public bool onMeshRepair(Mesh mesh, Transform thisTransform, Vector3[] originalVertices)
	{
		bool somethingRepaired = false;
		Vector3[] vertices = mesh.vertices;
		
		for (int i = 0; i < vertices.Length; i++)
		{
			// Slerp on positions swings the vertex around the local origin rather than along a
			// straight line. With repairDelta 0.05, a vertex 1 unit off moves roughly 5% closer
			// per frame until it is within 0.05, then snaps exactly.
			vertices[i] = Vector3.Slerp(vertices[i], originalVertices[i], repairDelta);
			
			if ((vertices[i] - originalVertices[i]).magnitude > repairDelta)
			{
				somethingRepaired = true;
			}
			else
			{
				vertices[i] = originalVertices[i];
			}
		}
		
		mesh.vertices = vertices;		
		mesh.RecalculateBounds();
		
		return somethingRepaired;
	}
	
	public bool onTransformRepair(Transform thisTransform, Vector3 orgTransformPosition, Vector3 orgTransformAngle)
	{
		bool somethingRepaired = false;
		
		Vector3 tLocalRot = thisTransform.localEulerAngles;
		
		// Angles above 180 are shifted into -180 to 180 so 350 and 10 interpolate through 0 (as
		// -10 to 10) rather than the long way round.
		if (tLocalRot.x > 180) tLocalRot.x += -360;
		if (tLocalRot.y > 180) tLocalRot.y += -360;
		if (tLocalRot.z > 180) tLocalRot.z += -360;
		if (orgTransformAngle.x > 180) orgTransformAngle.x += -360;
		if (orgTransformAngle.y > 180) orgTransformAngle.y += -360;
		if (orgTransformAngle.z > 180) orgTransformAngle.z += -360;
		
		thisTransform.localPosition = Vector3.Slerp(thisTransform.localPosition, orgTransformPosition, repairDelta);
		
		tLocalRot = Vector3.Slerp(tLocalRot, orgTransformAngle, repairDelta);
		thisTransform.localEulerAngles = tLocalRot;
		
		Vector3 posDelta = thisTransform.localPosition - orgTransformPosition;
		Vector3 rotDelta = tLocalRot - orgTransformAngle;
		
		
		// Snaps only when both the position and rotation differences are within repairDelta.
		if (posDelta.magnitude > repairDelta || rotDelta.magnitude > repairDelta)
		{
			somethingRepaired = true;
		}
		else
		{
			thisTransform.localPosition = orgTransformPosition;
			thisTransform.localEulerAngles = orgTransformAngle;
		}
		
		return somethingRepaired;
	}
	
	/// <summary>
	/// Holds one captured vertex array per mesh or collider.
	/// </summary>
	class MeshSnapshot
	{
		public Vector3[] OriginalVertices;
	}
	
}
