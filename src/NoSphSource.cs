/*
 * Emits fluid particles from a fixed emitter and simulates them with a pressure and near-pressure
 * relaxation, inside a box centred on this object's transform. Init sets the box size, creates the
 * particle objects and builds a first grid; until then Update returns at once. Every frame Update
 * runs seven sub-steps: emit, gravity, a predicted move, a grid rebuild, an all-pairs density pass
 * that fills neighbour lists, relaxation into relaxedPos, a commit that derives velocity from
 * prevPos, a second grid rebuild and the boundary push-back. Each grid cell holds a linked list
 * threaded through the particles' mNextParticle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NoSphSource : MonoBehaviour
{

	private const float kViewWidth = 5.0f;
	private const float kViewHeight = 5.0f;

	private const float kPi = 3.14159265f;

	/// <summary>
	/// Hard capacity that sizes the particle, neighbour and position arrays and caps emission.
	/// </summary>
	private const int kParticleCount = 500;

	private const float kRestDensity = 82.0f;
	private const float kStiffness = 0.08f;
	private const float kNearStiffness = 0.10f;
	private const float kSurfaceTension = 0.0004f;
	private const float kLinearViscocity = 0.5f;
	private const float kQuadraticViscocity = 1.0f;


	// Particles are just circles.
	private const float kParticleRadius = 0.05f;

	// H
	private const float kH = 0.3f;

	// Simulation rate, 30Hz
	private const int kFrameRate = 30;

	// Number of sub-steps in the simulation.
	private const int kSubSteps = 7;

	/// <summary>
	/// Sub-step length of about 0.00476 s, one 30 Hz frame split into seven.
	/// </summary>
	private const float kDt = (1.0f / kFrameRate) / kSubSteps;
	private const float kDt2 = kDt * kDt;	// Squred - used often

	private const float kNorm = 20.0f / (2.0f * kPi * kH * kH);
	private const float kNearNorm = 30.0f / (2.0f * kPi * kH * kH);
	private const float kEpsilon = 0.0000001f;
	private const float kEpsilon2 = kEpsilon * kEpsilon;


	private const int kMaxNeighbourCount = 64;

	/// <summary>
	/// Particles emitted so far; they fill the front of particles, and only these are stepped and
	/// drawn.
	/// </summary>
	private int mParticleCount = 0;


	private struct Wall
	{
		public float mX;
		public float mY;
		public float mC;

		public Wall(float inX, float inY, float inC)
		{
			mX = inX;
			mY = inY;
			mC = inC;
		}
	};

	const int kWallCount = 4;

	/// <summary>
	/// Cells are kH wide, so the view is about 16.67 cells across and holds 277 cells. With the
	/// width cast to 16 and coordinates clamped to 1..14, the largest index is 14 + 14 × 16 = 238.
	/// </summary>
	private const float kCellSize = kH;
	private const float kGridWidth = kViewWidth / kCellSize;
	private const float kGridHeight = kViewHeight / kCellSize;
	private const int kGridCellCount = (int)(kGridWidth * kGridHeight);

	private const int kEmitterCount = 1;

	////////////////
	// Particle
	// We create a lot of these - be careful to keep this small
	// we can't use a matrix per particle or anything as we'll kill
	// the cache - especially as we're going to be processing the
	// particles a bunch of times per frame. 
	//
	private class Particle
	{
		public float mX;
		public float mY;
		public float mU;
		public float mV;
		public float mP;
		public float mNearP;

		// Mass, so we can change stiffness based on properties of the particle
		public float mM;

		public float mDensity;
		public float mNearDensity;

		/// <summary>
		/// Next particle in the same grid cell, or null at the end of that cell's list; every
		/// UpdateGrid rewrites it.
		/// </summary>
		public Particle mNextParticle;
	};

	private struct Rgba
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Rgba(float inR, float inG, float inB, float inA)
		{
			r = inR;
			g = inG;
			b = inB;
			a = inA;
		}
	};

	/// <summary>
	/// mass is copied into each emitted particle's mM.
	/// </summary>
	private struct Material
	{
		public Rgba colour;
		public float mass;
		public float scale;
		public float bias;

		public Material(Rgba inColor, float inMass, float inScale, float inBias)
		{
			colour = inColor;
			mass = inMass;
			scale = inScale;
			bias = inBias;
		}
	};

	private class Neighbours
	{
		public int count;
		public Particle[] particles = new Particle[kMaxNeighbourCount];
		public float[] r = new float[kMaxNeighbourCount];
	};

	/// <summary>
	/// A line of emission: particles are spread across size along the perpendicular of direction
	/// and launched along direction at speed.
	/// </summary>
	private struct Emitter
	{
		public Material material;
		public Vector2 position;
		public Vector2 direction;
		public float size;
		public float speed;
		public float delay;

		public int count;

		public Emitter(Material inMat, Vector2 inPosition, Vector2 inDir, float inSize, float inSpeed, float inDelay)
		{
			material = inMat;
			position = inPosition;
			size = inSize;
			speed = inSpeed;
			delay = inDelay;
			count = 1;
			float dsMagnitude = Mathf.Sqrt(inDir.x * inDir.x + inDir.y * inDir.y);
			inDir.x /= dsMagnitude;
			inDir.y /= dsMagnitude;
			direction = inDir;
		}
	};

	/// <summary>
	/// Set by Init; Update does nothing while it is false.
	/// </summary>
	private bool mIsInitialized = false;
	/// <summary>
	/// Box size given to Init; the box is centred on transform.position.
	/// </summary>
	private float mSimulationHeight;
	private float mSimulationWidth;

	// Particle List
	private Particle[] particles = new Particle[kParticleCount];

	// Neighbours list
	private Neighbours[] neighbours = new Neighbours[kParticleCount];
	/// <summary>
	/// prevPos keeps positions from before the velocity move. relaxedPos collects relaxed positions
	/// so that none are written until all have been computed.
	/// </summary>
	private Vector2[] prevPos = new Vector2[kParticleCount];
	private Vector2[] relaxedPos = new Vector2[kParticleCount];



	// the grid is a hard coded size, we could of course just index to the right cell
	// given the particle positions, but for now I'll use (fragile) hard values to
	// avoid too much confusion

	// Cell list
	private Particle[] grid = new Particle[kGridCellCount];

	// Values generated each time we update the grid, so we can look up stuff
	// quickly later.

	private float[] gridCoords = new float[kParticleCount * 2];

	/// <summary>
	/// One emitter at (0, 0) with direction (4, 1), speed 5, size 0.2, no delay, and particle mass
	/// 1.0.
	/// </summary>
	private Emitter[] emitters = new Emitter[kEmitterCount]{
		new Emitter(
		new Material(new Rgba(0.6f, 0.7f, 0.9f, 1.0f), 1.0f, 0.08f, 0.9f), 
		new Vector2(0.0f, 0.0f), new Vector2(4.0f, 1.0f), 0.2f, 5.0f, 0.0f)
	};

	private Transform mTransform;


	#region Methods

	private void ApplyGravity()
	{
		// Update particles from gravity
		for (int index = 0; index < mParticleCount; ++index)
		{
			// Lowers vertical velocity by about 0.0467 per sub-step.
			particles[index].mV -= 9.8f * kDt;
		}
	}


	/// <summary>
	/// Scans every pair to build density, pressure and neighbour lists. Neighbours beyond
	/// kMaxNeighbourCount count toward density only.
	/// </summary>
	private void CalculatePressure()
	{

		// Update pressure / near-pressure - separate force in different density *fields*

		for (int index = 0; index < mParticleCount; ++index)
		{
			Particle aLeft = particles[index];
			neighbours[index].count = 0;

			float aDensity = 0;
			float aNearDensity = 0;
			for (int subIndex = 0; subIndex < mParticleCount; subIndex++)
			{
				Particle aRight = particles[subIndex];

				if (aRight == aLeft)
				{
					continue;
				}

				float aDx = aRight.mX - aLeft.mX;
				float aDy = aRight.mY - aLeft.mY;
				float aDist2 = (aDx * aDx + aDy * aDy);

				// Skipping coincident pairs keeps aDist nonzero for the later division.
				if (aDist2 < kEpsilon2)
				{
					continue;
				}

				if (aDist2 > (kH * kH)) // Check if inside radius
				{
					continue;
				}

				var aDist = Mathf.Sqrt(aDist2);

				// Polynomial smoothing filter
				var aDDist = 1.0f - aDist / kH;
				// With mass 1.0, a neighbour at distance 0.15 gives 0.5, adding 0.125 × 35.37 ≈
				// 4.42 to density and 0.0625 × 53.05 ≈ 3.32 to near density.
				aDensity += aRight.mM * aDDist * aDDist * aDDist * kNorm;
				aNearDensity += aRight.mM * aDDist * aDDist * aDDist * aDDist * kNearNorm;

				// add to our neighbour list so we don't have to recompute this for the relaxtion step


				if (neighbours[index].count >= kMaxNeighbourCount)
				{
					continue;
				}

				neighbours[index].particles[neighbours[index].count] = aRight;
				neighbours[index].r[neighbours[index].count] = aDist;
				neighbours[index].count++;
			}

			aLeft.mDensity = aDensity;
			aLeft.mNearDensity = aNearDensity;

			// Calculate the pressure for kernel
			aLeft.mP = kStiffness * (aDensity - aLeft.mM * kRestDensity);
			// For mass 1.0 the rest density is 82, so mP stays negative, and cohesive, until
			// summed density passes 82.
			aLeft.mNearP = kNearStiffness * aNearDensity;
		}

	}

	/// <summary>
	/// Writes relaxed positions into relaxedPos without moving any particle, so every neighbour is
	/// read at its pre-relaxation position; MoveToRelaxedPositions commits them.
	/// </summary>
	private void CalculateRelaxedPositions()
	{

		// Update the position based on relaxed pressure
		for (int index = 0; index < mParticleCount; ++index)
		{
			Particle aLeft = particles[index];

			float aX = aLeft.mX;
			float aY = aLeft.mY;

			for (int subIndex = 0; subIndex < neighbours[index].count; ++subIndex)
			{
				Particle aRight = neighbours[index].particles[subIndex];

				float aDist = neighbours[index].r[subIndex];

				float aDx = aRight.mX - aLeft.mX;
				float aDy = aRight.mY - aLeft.mY;

				float aDDist = 1.0f - aDist / kH;

				// This is the real position update here
				var aDisplacement = kDt2 *
					((aLeft.mNearP + aRight.mNearP) * aDDist * aDDist * aDDist * kNearNorm +
					 (aLeft.mP + aRight.mP) * aDDist * aDDist * kNorm) / 2.0f;

				// Positive combined pressure moves this particle away from the neighbour along aDx
				// / aDist, divided by its mass; negative pressure draws it in.
				aX -= (aDisplacement * aDx) / (aDist * aLeft.mM);
				aY -= (aDisplacement * aDy) / (aDist * aLeft.mM);

				// surface tension / cohesion
				if (aLeft.mM == aRight.mM)   // Only if it's the same particle
				{
					aX += (kSurfaceTension / aLeft.mM) * aRight.mM * aDDist * aDDist * kNorm * aDx;
					aY += (kSurfaceTension / aLeft.mM) * aRight.mM * aDDist * aDDist * kNorm * aDy;
				}


				// Viscocity
				var aRelU = aLeft.mU - aRight.mU;
				var aRelV = aLeft.mV - aRight.mV;

				// Positive only when the pair is closing in, so viscosity never acts on separating
				// particles.
				var aInwardsRelativeVelocity = aRelU * aDx + aRelV * aDy;

				if (aInwardsRelativeVelocity > 0)
				{
					// Normalise the direction vector
					aInwardsRelativeVelocity /= aDist;

					// Polynomial smoothing filter
					var aI = 1.0f - aDist / kH;

					// Particles move toward one almost another and very quickly 
					// a linear term forces pair together - result is droplets that resist merging
					// Usually a quadratic term is enough to resolve pairs of particles moving together
					// Directly related to speed of sound, which obviously dominates

					var aImpulse = kDt * .5f * aI * (kLinearViscocity * aInwardsRelativeVelocity +
					  kQuadraticViscocity * aInwardsRelativeVelocity * aInwardsRelativeVelocity);

					// Multiplied by kDt to become a position change, which the commit turns back
					// into velocity.
					aX -= aImpulse * aDx * kDt;
					aY -= aImpulse * aDy * kDt;
				}

			}

			relaxedPos[index].x = aX;
			relaxedPos[index].y = aY;

		}
	}

	/// <summary>
	/// Runs every sub-step and returns at once when all 500 slots are used. For the default
	/// emitter, size 0.2 gives aParticleCount = 2, and the &lt;= loop places three particles per
	/// sub-step, 21 per frame, until the slots run out. The capacity check in the inner loop can
	/// stop partway through a row.
	/// </summary>
	private void EmitParticles()
	{
		if (mParticleCount >= kParticleCount)
		{
			return;
		}

		for (int index = 0; index < kEmitterCount; index++)
		{
			ref Emitter aEmitter = ref emitters[index];
			if (aEmitter.count >= kParticleCount)
			{
				continue;
			}

			aEmitter.delay -= kDt;
			if (aEmitter.delay > 0)
			{
				continue;
			}

			int aParticleCount = (int)(aEmitter.size / 0.1f);

			for (int subIndex = 0; subIndex <= aParticleCount && mParticleCount < kParticleCount; ++subIndex)
			{
				Particle aParticle = particles[mParticleCount];
				mParticleCount++;
				aEmitter.count++;

				// Spreads particles evenly from -0.5 to 0.5 of the emitter size; with two
				// intervals this gives offsets of -0.1, 0 and 0.1.
				float aX = (float)subIndex / aParticleCount - 0.5f;
				aX *= aEmitter.size;

				// The offset runs along (-direction.y, direction.x), the perpendicular of
				// direction, so each row lies across the flow.
				aParticle.mX = aEmitter.position.x - aX * aEmitter.direction.y;
				aParticle.mY = aEmitter.position.y + aX * aEmitter.direction.x;
				// Each velocity component is scaled independently by a random factor between 0.9
				// and 1.1, so successive rows are not identical.
				aParticle.mU = aEmitter.speed * aEmitter.direction.x * UnityEngine.Random.Range(0.9f, 1.1f);
				aParticle.mV = aEmitter.speed * aEmitter.direction.y * UnityEngine.Random.Range(0.9f, 1.1f);
				aParticle.mM = aEmitter.material.mass;
			}
		}
	}

	/// <summary>
	/// Must run before Update does any work. It fills the preallocated arrays with particle and
	/// neighbour objects, builds the first grid, and enables the component.
	/// </summary>
	public void Init(float inSimulationWidth, float inSimulationHeight)
	{
		mIsInitialized = true;
		mSimulationWidth = inSimulationWidth;
		mSimulationHeight = inSimulationHeight;

		for (int index = 0; index < particles.Length; ++index)
		{
			particles[index] = new Particle();
		}

		for (int index = 0; index < neighbours.Length; ++index)
		{
			neighbours[index] = new Neighbours();
		}

		UpdateGrid();
		enabled = true;
	}

	/// <summary>
	/// Commits relaxed positions and sets velocity to the sub-step's total displacement from
	/// prevPos over kDt.
	/// </summary>
	private void MoveToRelaxedPositions()
	{
		for (int index = 0; index < mParticleCount; ++index)
		{
			Particle aLeft = particles[index];

			// Update position
			aLeft.mX = relaxedPos[index].x;
			aLeft.mY = relaxedPos[index].y;

			aLeft.mU = (aLeft.mX - prevPos[index].x) / kDt;
			aLeft.mV = (aLeft.mY - prevPos[index].y) / kDt;
		}
	}

	/// <summary>
	/// Only in play mode, draws the box outline centred on the transform and each live particle as
	/// a wire circle.
	/// </summary>
	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, new Vector3(mSimulationWidth, mSimulationHeight, 0));

		Color aWhite = Color.white;

		for (int aIndex = 0; aIndex < mParticleCount; ++aIndex)
		{
			Particle aParticle = particles[aIndex];
			Gizmos.color = aWhite;
			Gizmos.DrawWireSphere(new Vector3(aParticle.mX, aParticle.mY, 0), kParticleRadius);
		}

	}

	/// <summary>
	/// The walls sit half the box size from transform.position. Particles outside get a velocity of
	/// ten times their overshoot pointing back in; for example, width 10 at x = 0 puts the right
	/// wall at 5, and mX = 5.3 gives mU = -3.
	/// </summary>
	private void ResolveBoundryCollisions()
	{
		Vector3 aPos = transform.position;
		Particle aLeft;

		float aHalfHeight = mSimulationHeight * 0.5f;
		float aHalfWidth = mSimulationWidth * 0.5f;

		float aRight = aPos.x + aHalfWidth;
		float aLeft_ = aPos.x - aHalfWidth;
		float aTop = aPos.y + aHalfHeight;
		float aBottom = aPos.y - aHalfHeight;

		float aSlowdown = 10.0f;
		for (int index = 0; index < mParticleCount; ++index)
		{
			aLeft = particles[index];

			if(aLeft.mX > aRight)
			{
				aLeft.mU = aSlowdown * (aRight - aLeft.mX);
			}
			else if(aLeft.mX < aLeft_)
			{
				aLeft.mU = aSlowdown * (aLeft_ - aLeft.mX);
			}

			if (aLeft.mY > aTop)
			{
				aLeft.mV = aSlowdown * (aTop - aLeft.mY);
			}
			else if (aLeft.mY < aBottom)
			{
				aLeft.mV = aSlowdown * (aBottom - aLeft.mY);
			}

		}

	}

	/// <summary>
	/// Emission runs inside the sub-step loop, so new particles join each sub-step's gravity, move
	/// and pressure passes straight away.
	/// </summary>
	private void Update()
	{
		if (!mIsInitialized)
		{
			return;
		}

		int aStep = 0;
		while (aStep < kSubSteps)
		{
			EmitParticles();
			ApplyGravity();
			UpdatePosition();
			UpdateGrid();
			CalculatePressure();
			CalculateRelaxedPositions();
			MoveToRelaxedPositions();
			UpdateGrid();
			ResolveBoundryCollisions();

			aStep++;
		}
	}

	/// <summary>
	/// Clears every cell, then pushes each live particle onto the front of its cell's list, so the
	/// last particle assigned to a cell becomes its head. Coordinates are clamped to 1..14: for
	/// example, (1.0, 2.0) maps to cell (3, 6), index 99, and x = -0.5 falls into column 1.
	/// </summary>
	private void UpdateGrid()
	{
		Particle aLeft;

		// Clear the grid
		for (int index = 0; index < grid.Length; ++index)
		{
			grid[index] = null;
		}

		// Assign particles to a cell
		for (int index = 0; index < mParticleCount; ++index)
		{
			aLeft = particles[index];

			// Calc cell
			int aX = (int)(aLeft.mX / kCellSize);
			int aY = (int)(aLeft.mY / kCellSize);

			if (aX < 1)
			{
				aX = 1;
			}
			else if (aX > kGridWidth - 2.0f)
			{
				aX = (int)kGridWidth - 2;
			}

			if (aY < 1)
			{
				aY = 1;
			}
			else if (aY > kGridHeight - 2.0f)
			{
				aY = (int)kGridHeight - 2;
			}
			// Add to grid
			aLeft.mNextParticle = grid[aX + (aY * (int)kGridWidth)];
			grid[aX + (aY * (int)kGridWidth)] = aLeft;

			// Save
			gridCoords[index * 2] = aX;
			gridCoords[index * 2 + 1] = aY;
		}
	}

	/// <summary>
	/// Records each position in prevPos before moving it by velocity times kDt.
	/// </summary>
	private void UpdatePosition()
	{
		// Move particles based on allocities
		{
			Particle aLeft;
			for (int index = 0; index < mParticleCount; index++)
			{
				aLeft = particles[index];
				prevPos[index].x = aLeft.mX;
				prevPos[index].y = aLeft.mY;

				aLeft.mX += kDt * aLeft.mU;
				aLeft.mY += kDt * aLeft.mV;
			}
		}
	}

	#endregion
}
