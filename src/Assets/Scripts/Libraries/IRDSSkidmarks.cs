using UnityEngine;
using System.Collections.Generic;

public class IRDSSkidmarks : MonoBehaviour
{
	[System.Serializable]
	public class IRDSParticlesEmitter
	{
		public bool useLegacy;
		public ParticleSystem shuriken;
		public ParticleSystem shurikenTire;
		public ParticleEmitter emitter;
	}

	[System.Serializable]
	public class IRDSPhysicMaterial
	{
		public PhysicMaterial physicsMaterials;
		public float bumpFactor;
		public float rollingResistCoef;
		public float sinkFactor;
		public List<IRDSParticlesEmitter> newParticlesEmitters = new List<IRDSParticlesEmitter>();
	}

	[System.Serializable]
	public class IRDSNoPhysicMaterial
	{
		public float bumpFactor;
		public float rollingResistCoef;
		public float sinkFactor;
		public float noMaterialFriction = 1;
		public bool useTrackParticles = true;
		public bool useGrassParticles;
		public bool useSandParticles;
	}

	public List<IRDSPhysicMaterial> physicsMaterials = new List<IRDSPhysicMaterial>();
	public IRDSPhysicMaterial trackPhysicMaterial = new IRDSPhysicMaterial();
	public IRDSPhysicMaterial grassPhysicMaterial = new IRDSPhysicMaterial();
	public IRDSPhysicMaterial sandPhysicMaterial = new IRDSPhysicMaterial();
	public IRDSPhysicMaterial grassSandPhysicMaterial = new IRDSPhysicMaterial();
	public IRDSNoPhysicMaterial defaulNoPhysicMaterial = new IRDSNoPhysicMaterial();

	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width)
	{
		return -1;
	}

	public Vector3 addSmoke(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, IRDSWheel wheel, Vector3 lastPos, float lastTime, float radius, bool onTire, bool useShuriken)
	{
		return pos;
	}

	public Vector3 addGrass(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, Transform wheel, Vector3 lastPos, float lastTime, bool useShuriken)
	{
		return pos;
	}

	public Vector3 addPowder(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, Transform wheel, Vector3 lastPos, float lastTime, bool useShuriken)
	{
		return pos;
	}

	public Vector3 addParticle(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, IRDSWheel wheel, Vector3 lastPos, float lastTime, int materialIndex, int emitterIndex, bool useShuriken)
	{
		return pos;
	}
}
