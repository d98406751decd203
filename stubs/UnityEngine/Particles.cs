// Stand-in for Unity's legacy particles (ParticleEmitter, ParticleAnimator): keep their settings and a particle count, draw and move nothing; replaces UnityEngine's particle system.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public Vector3 localVelocity { get; set; }
		public int particleCount { get; private set; }

		public void Emit() { particleCount += (int)Random.Range(minEmission, maxEmission); }
		public void Emit(int count) { particleCount += System.Math.Max(0, count); }
		public void ClearParticles() { particleCount = 0; }
		public void Simulate(float deltaTime) { }
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 force { get; set; }
		public Color[] colorAnimation { get; set; } = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };
	}
}
