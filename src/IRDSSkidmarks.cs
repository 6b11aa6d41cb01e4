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

	//one section of a skid mark: where the tire touched, and the section it follows
	private class MarkSection
	{
		public Vector3 pos;
		public Vector3 normal;
		public Vector3 posl;
		public Vector3 posr;
		public float intensity;
		public int lastIndex = -1;
		public int lastSerial = -1;
		public int serial = -1;
	}

	//the ring of sections: when it is full the oldest ones are overwritten
	private const int maxMarks = 1024;
	//lift of the marks over the road, so they do not sink in it
	private const float groundOffset = 0.02f;
	//sections closer than this to the one they follow are not added
	private const float minDistance = 0.1f;
	//particles a second at full intensity, and at most per call
	private const float smokeRate = 60f;
	private const float particleRate = 40f;
	private const int maxParticlesPerCall = 10;
	//the longest time since the last emission that still counts
	private const float maxEmitTime = 0.1f;

	private MarkSection[] sections;
	private int numMarks;
	private bool updated;
	private Mesh mesh;

	void Awake()
	{
		this.InitMarks();
	}

	void LateUpdate()
	{
		if (this.updated)
		{
			// the mesh is rebuilt at most once a frame, however many sections were added
			this.updated = false;
			this.UpdateMesh();
		}
	}

	//the ring and the mesh that draws it, on this object
	private void InitMarks()
	{
		// also called from AddSkidMark, so marks added before Awake still find the ring
		if (this.sections != null)
		{
			return;
		}
		this.sections = new MarkSection[maxMarks];
		for (int i = 0; i < maxMarks; i++)
		{
			this.sections[i] = new MarkSection();
		}
		this.numMarks = 0;
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if (meshFilter.sharedMesh == null)
		{
			meshFilter.mesh = new Mesh();
		}
		//the filter's own instance, the one it draws
		this.mesh = meshFilter.mesh;
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
		// an empty mesh is set at the first LateUpdate
		this.updated = true;
	}

	//adds a section at pos, joined to the wheel's last section (lastIndex, -1 for none) by a quad as wide as width; returns the new section's index, -1 when nothing was added
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width)
	{
		// nothing is added and -1 comes back, so the caller's next call starts a new mark
		if (intensity <= 0f)
		{
			return -1;
		}
		this.InitMarks();
		if (intensity > 1f)
		{
			intensity = 1f;
		}
		// a zero normal would normalize to zero and leave the mark with no lift
		if (normal == Vector3.zero)
		{
			normal = Vector3.up;
		}
		normal = normal.normalized;
		pos += normal * groundOffset;
		MarkSection last = null;
		// the slot must hold a written section (serial -1 means never used) for the mark to
		// continue from it
		if (lastIndex >= 0 && lastIndex < maxMarks && this.sections[lastIndex].serial >= 0)
		{
			last = this.sections[lastIndex];
			//too near the last one: the wheel has not moved, keep the last one
			if ((pos - last.pos).sqrMagnitude < minDistance * minDistance)
			{
				// the returned index is the same, so the caller keeps joining to this section
				last.intensity = Mathf.Max(last.intensity, intensity);
				this.updated = true;
				return lastIndex;
			}
		}
		// the serial keeps counting past the ring, so the slot wraps, e.g. numMarks 1030 writes
		// slot 6 and gives it serial 1030
		int index = this.numMarks % maxMarks;
		MarkSection current = this.sections[index];
		current.pos = pos;
		current.normal = normal;
		current.intensity = intensity;
		current.serial = this.numMarks;
		current.lastIndex = -1;
		current.lastSerial = -1;
		Vector3 side = Vector3.zero;
		// when the ring has wrapped onto the wheel's own last slot, that slot was just
		// overwritten, so the new section starts a mark instead of joining itself
		if (last != null && last != current)
		{
			current.lastIndex = lastIndex;
			current.lastSerial = last.serial;
			//across the direction of travel, on the road
			side = Vector3.Cross(pos - last.pos, normal).normalized * (width * 0.5f);
			//the first section of a mark gets its edge from the section after it
			if (!this.IsJoined(last))
			{
				last.posl = last.pos + side;
				last.posr = last.pos - side;
			}
		}
		current.posl = pos + side;
		current.posr = pos - side;
		this.numMarks++;
		this.updated = true;
		return index;
	}

	//the section is joined to a section that still holds what it followed
	private bool IsJoined(MarkSection section)
	{
		// an overwritten slot has a new serial, e.g. slot 4 holds serial 4 and later 1028, so a
		// section that followed serial 4 is then no longer joined and draws no quad
		return section.serial >= 0 && section.lastIndex >= 0 && this.sections[section.lastIndex].serial == section.lastSerial;
	}

	//a quad (4 vertices, 2 triangles) for each joined section
	private void UpdateMesh()
	{
		if (this.mesh == null)
		{
			return;
		}
		int quads = 0;
		// the quads are counted first so the arrays are exactly as long as the mesh needs
		for (int i = 0; i < maxMarks; i++)
		{
			if (this.IsJoined(this.sections[i]))
			{
				quads++;
			}
		}
		// at most 1024 quads, so at most 4096 vertices
		Vector3[] vertices = new Vector3[quads * 4];
		int[] triangles = new int[quads * 6];
		Color[] colors = new Color[quads * 4];
		int quad = 0;
		for (int i = 0; i < maxMarks; i++)
		{
			MarkSection current = this.sections[i];
			if (!this.IsJoined(current))
			{
				continue;
			}
			MarkSection last = this.sections[current.lastIndex];
			// the sections are in world space and the mesh is drawn in this object's space
			vertices[quad * 4] = transform.InverseTransformPoint(last.posl);
			vertices[quad * 4 + 1] = transform.InverseTransformPoint(last.posr);
			vertices[quad * 4 + 2] = transform.InverseTransformPoint(current.posl);
			vertices[quad * 4 + 3] = transform.InverseTransformPoint(current.posr);
			//as opaque as each section's intensity
			colors[quad * 4] = colors[quad * 4 + 1] = new Color(1f, 1f, 1f, last.intensity);
			colors[quad * 4 + 2] = colors[quad * 4 + 3] = new Color(1f, 1f, 1f, current.intensity);
			//facing up, along the road's normal
			triangles[quad * 6] = quad * 4;
			triangles[quad * 6 + 1] = quad * 4 + 2;
			triangles[quad * 6 + 2] = quad * 4 + 1;
			triangles[quad * 6 + 3] = quad * 4 + 2;
			triangles[quad * 6 + 4] = quad * 4 + 3;
			triangles[quad * 6 + 5] = quad * 4 + 1;
			quad++;
		}
		//no triangle may point past the vertices while they change
		this.mesh.triangles = new int[0];
		this.mesh.vertices = vertices;
		this.mesh.colors = colors;
		this.mesh.triangles = triangles;
		this.mesh.RecalculateBounds();
	}

	//smoke of the track's emitters: on the tire model (onTire, from shurikenTire where there is one) or at the contact, shuriken or legacy (useShuriken)
	public Vector3 addSmoke(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, IRDSWheel wheel, Vector3 lastPos, float lastTime, float radius, bool onTire, bool useShuriken)
	{
		Transform wheelTransform = (wheel != null) ? wheel.transform : null;
		//the smoke from the tire spreads as wide as the tire, the one at the contact twice as wide
		float size = (onTire) ? radius : radius * 2f;
		return this.EmitParticles(this.trackPhysicMaterial, -1, pos, normal, intensity, wheelVelocity, wheelTransform, lastPos, lastTime, size, smokeRate, useShuriken, onTire);
	}

	//grass of the grass surface's emitters at the contact
	public Vector3 addGrass(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, Transform wheel, Vector3 lastPos, float lastTime, bool useShuriken)
	{
		return this.EmitParticles(this.grassPhysicMaterial, -1, pos, normal, intensity, wheelVelocity, wheel, lastPos, lastTime, 0f, particleRate, useShuriken, false);
	}

	//powder of the sand surface's emitters at the contact
	public Vector3 addPowder(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, Transform wheel, Vector3 lastPos, float lastTime, bool useShuriken)
	{
		return this.EmitParticles(this.sandPhysicMaterial, -1, pos, normal, intensity, wheelVelocity, wheel, lastPos, lastTime, 0f, particleRate, useShuriken, false);
	}

	//particles of the emitter emitterIndex of the material materialIndex at the contact
	public Vector3 addParticle(Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, IRDSWheel wheel, Vector3 lastPos, float lastTime, int materialIndex, int emitterIndex, bool useShuriken)
	{
		// an unknown material emits nothing and leaves the last emission where it was
		if (materialIndex < 0 || materialIndex >= this.physicsMaterials.Count)
		{
			return lastPos;
		}
		Transform wheelTransform = (wheel != null) ? wheel.transform : null;
		return this.EmitParticles(this.physicsMaterials[materialIndex], emitterIndex, pos, normal, intensity, wheelVelocity, wheelTransform, lastPos, lastTime, 0f, particleRate, useShuriken, false);
	}

	//emits the material's emitters (all, or the one at emitterIndex; their shurikenTire onTire) along the path from the last emission to pos, as many particles as the time since lastTime and the intensity give; returns pos, or lastPos if nothing was emitted
	private Vector3 EmitParticles(IRDSPhysicMaterial material, int emitterIndex, Vector3 pos, Vector3 normal, float intensity, Vector3 wheelVelocity, Transform wheel, Vector3 lastPos, float lastTime, float size, float rate, bool useShuriken, bool onTire)
	{
		if (material == null || material.newParticlesEmitters == null || intensity <= 0f)
		{
			return lastPos;
		}
		// no earlier emission (lastTime 0) or one not before now falls back to this frame's time
		float elapsed = (lastTime > 0f && lastTime < Time.time) ? (Time.time - lastTime) : Time.deltaTime;
		elapsed = Mathf.Min(elapsed, maxEmitTime);
		// the fraction becomes one more particle by chance, e.g. 60 * 0.5 * 0.05 = 1.5 gives 1 or
		// 2, 1.5 on average
		float amount = rate * Mathf.Clamp01(intensity) * elapsed;
		int count = (int)amount;
		if (UnityEngine.Random.value < amount - count)
		{
			count++;
		}
		count = Mathf.Min(count, maxParticlesPerCall);
		if (count == 0)
		{
			return lastPos;
		}
		//the path the contact swept: from the last emission if it is on it, else back along the wheel's velocity
		Vector3 from = pos - wheelVelocity * elapsed;
		// a zero lastPos counts as no earlier emission; one further than the wheel could have
		// gone, plus 1, is taken as a jump and not joined
		if (lastPos != Vector3.zero && (pos - lastPos).magnitude <= wheelVelocity.magnitude * elapsed + 1f)
		{
			from = lastPos;
		}
		//thrown back from the wheel, up along the road's normal
		if (normal == Vector3.zero)
		{
			normal = Vector3.up;
		}
		Vector3 back = -(wheelVelocity - normal * Vector3.Dot(wheelVelocity, normal.normalized));
		// with almost no sideways or forward travel on the road, the wheel's facing gives the
		// direction
		if (back.sqrMagnitude < 0.01f && wheel != null)
		{
			back = -wheel.forward;
		}
		if (back.sqrMagnitude < 0.0001f)
		{
			back = Vector3.Cross(normal, Vector3.right);
		}
		Quaternion rotation = Quaternion.LookRotation(back, normal);
		bool emitted = false;
		for (int i = 0; i < material.newParticlesEmitters.Count; i++)
		{
			// emitterIndex -1 emits all of the material's emitters
			if (emitterIndex >= 0 && i != emitterIndex)
			{
				continue;
			}
			IRDSParticlesEmitter particles = material.newParticlesEmitters[i];
			if (particles == null)
			{
				continue;
			}
			//the kind asked for, or the other one if the emitter has only that
			bool legacy = particles.useLegacy || !useShuriken;
			if (legacy && particles.emitter == null && particles.shuriken != null)
			{
				legacy = false;
			}
			else if (!legacy && particles.shuriken == null && particles.emitter != null)
			{
				legacy = true;
			}
			if (legacy && particles.emitter != null)
			{
				particles.emitter.transform.rotation = rotation;
				if (size > 0f)
				{
					particles.emitter.maxSize = size;
				}
				// j starts at 1, so the particles end at pos and the start of the path, emitted
				// last call, is not emitted again
				for (int j = 1; j <= count; j++)
				{
					particles.emitter.transform.position = Vector3.Lerp(from, pos, (float)j / count);
					particles.emitter.Emit();
				}
				emitted = true;
			}
			else if (!legacy && particles.shuriken != null)
			{
				ParticleSystem shuriken = (onTire && particles.shurikenTire != null) ? particles.shurikenTire : particles.shuriken;
				shuriken.transform.rotation = rotation;
				if (size > 0f)
				{
					shuriken.startSize = size;
				}
				for (int j = 1; j <= count; j++)
				{
					shuriken.transform.position = Vector3.Lerp(from, pos, (float)j / count);
					shuriken.Emit(1);
				}
				emitted = true;
			}
		}
		// lastPos stays where it was when no emitter fired, so the next call still starts its path
		// there
		return (emitted) ? pos : lastPos;
	}
}
