/*
 * Simulates a 2D particle fluid inside the rectangle between mLowerLeftBounds and
 * mUpperRightBounds, using a pressure and near-pressure relaxation scheme. Init allocates every
 * particle slot up front, and AddParticles scatters batches of particles into the box. Each Step
 * runs seven sub-steps: gravity, a predicted move, a density pass that also fills neighbour lists,
 * a relaxation pass that reuses those lists, and a boundary push-back. Relaxation turns the
 * sub-step's total position change back into velocity using the positions saved by the move, so
 * the passes must keep this order. SaveInitialState and LoadInitialState round-trip full particle
 * state as JSON, while BakeFrame writes positions only, one numbered file per call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class NoSphSimulation : MonoBehaviour
{

	private const float kViewWidth = 5.0f;
	private const float kViewHeight = 5.0f;

	private const float kPi = 3.14159265f;

	private const int kMaxParticleCount = 5000;

	/// <summary>
	/// Target density per unit of mass. Pressure is kStiffness times how far a particle's summed
	/// density exceeds mM times this value, so regions denser than rest push outward and sparser
	/// ones pull in.
	/// </summary>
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
	/// Fixed capacity of each Neighbours list. Particles past this limit still add to density but
	/// are left out of the relaxation pass.
	/// </summary>
	private const int kMaxNeighbourCount = 64;

	/// <summary>
	/// Sub-step length is one 30 Hz frame split into seven, about 0.00476 s, which makes kDt2 about
	/// 2.27e-5.
	/// </summary>
	private const float kDt = (1.0f / kFrameRate) / kSubSteps;
	private const float kDt2 = kDt * kDt;	// Squred - used often
	/// <summary>
	/// With kH = 0.3 these kernel scales come to about 35.37 for kNorm and 53.05 for kNearNorm.
	/// </summary>
	private const float kNorm = 20.0f / (2.0f * kPi * kH * kH);
	private const float kNearNorm = 30.0f / (2.0f * kPi * kH * kH);
	/// <summary>
	/// kEpsilon2 is compared against squared distance, so pairs closer than 1e-7 are treated as
	/// coincident and skipped.
	/// </summary>
	private const float kEpsilon = 0.0000001f;
	private const float kEpsilon2 = kEpsilon * kEpsilon;

	/// <summary>
	/// Appended to "Assets" for every saved, loaded and baked file; with the default value the
	/// initial state lives at Assets/SaveDir/InitialState.
	/// </summary>
	public string mDir = "/SaveDir/";

	/// <summary>
	/// Simulation box. Particles are spawned inside it and given a velocity back inward whenever
	/// they cross it.
	/// </summary>
	public Vector2 mLowerLeftBounds = new Vector2(0, 0);
	public Vector2 mUpperRightBounds = new Vector2(10, 10);

	/// <summary>
	/// Number of live particles at the front of mParticles; only indices below this are stepped,
	/// drawn or saved.
	/// </summary>
	private int mParticleCount = 0;

	////////////////
	// Particle
	// We create a lot of these - be careful to keep this small
	// we can't use a matrix per particle or anything as we'll kill
	// the cache - especially as we're going to be processing the
	// particles a bunch of times per frame. 
	//
	//

	private class Particle
	{
		/// <summary>
		/// mX and mY are the position and mU and mV the velocity, since each move adds kDt times
		/// them. mP and mNearP hold the pressures set in UpdatePressure.
		/// </summary>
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
	};

	/// <summary>
	/// Per-particle list of nearby particles and their distances. It is filled in UpdatePressure
	/// and read in UpdateRelaxedPosition within the same sub-step.
	/// </summary>
	private class Neighbours
	{
		public int count;
		public Particle[] particles = new Particle[kMaxNeighbourCount];
		public float[] r = new float[kMaxNeighbourCount];
	};


	// Particle List
	private Particle[] mParticles;

	// Neighbours list
	private Neighbours[] mNeighbours;
	/// <summary>
	/// mPrevPos holds each particle's position before the sub-step's velocity move. mRelaxedPos
	/// collects relaxed positions, so every particle reads its neighbours' unrelaxed positions
	/// before any of them are written.
	/// </summary>
	private Vector2[] mPrevPos;
	private Vector2[] mRelaxedPos;

	/// <summary>
	/// True only while Step is running its sub-steps.
	/// </summary>
	public bool mIsUpdating = false;
	/// <summary>
	/// Index of the next bake file; Init resets it to zero.
	/// </summary>
	private int mBakeCount = 0;


	#region Methods

	/// <summary>
	/// Requires Init to have allocated mParticles. Each call claims the next 500 slots, or as many
	/// as are left below kMaxParticleCount, places them uniformly at random in the box, and gives
	/// each one the mass value 0.10.
	/// </summary>
	public void AddParticles()
	{
		int aCount = Mathf.Min(500, kMaxParticleCount - mParticleCount);
		for(int aIndex = mParticleCount; aIndex < mParticleCount + aCount; ++ aIndex)
		{
			Particle aParticle = mParticles[aIndex];
			aParticle.mX = UnityEngine.Random.Range(mLowerLeftBounds.x, mUpperRightBounds.x);
			aParticle.mY = UnityEngine.Random.Range(mLowerLeftBounds.y, mUpperRightBounds.y);
			aParticle.mM = 0.10f;
		}
		mParticleCount += aCount;
	}

	/// <summary>
	/// Writes only the positions of live particles, keyed "Count" and
	/// "&lt;index&gt;X"/"&lt;index&gt;Y", to Bake&lt;mBakeCount&gt;. It then advances any attached
	/// Animation clip by one 30 Hz frame and samples it, so the animated object advances one frame
	/// for every baked frame.
	/// </summary>
	public void BakeFrame()
	{
		// create hashtable 
		Dictionary<string, string> aMap = new Dictionary<string, string>();

		// add particle count
		aMap.Add("Count", mParticleCount.ToString());

		// add particles
		string aKeyString = "";
		for (int index = 0; index < mParticleCount; ++index)
		{
			aKeyString = index.ToString();
			Particle aParticle = mParticles[index];
			aMap.Add(aKeyString + "X", aParticle.mX.ToString());
			aMap.Add(aKeyString + "Y", aParticle.mY.ToString());

		}

		string aJSONString = NoFileJSON.JSONEncode(aMap);

		// With the default mDir the first file goes to Assets/SaveDir//Bake/Bake0. The Bake folder
		// must already exist, because File.WriteAllText does not create directories.
		File.WriteAllText("Assets" + mDir + "/Bake/Bake" + mBakeCount.ToString(), aJSONString);

		mBakeCount++;

		Animation aAnimation = GetComponent<Animation>();

		if (aAnimation != null && aAnimation.clip != null)
		{
			aAnimation[aAnimation.clip.name].time += 1.0f / kFrameRate;
			aAnimation.Play();
			aAnimation.Sample();
		}
	}

	/// <summary>
	/// Rebuilds all arrays through Init, then reads the file written by SaveInitialState. Every key
	/// from "0X" through the last index's "M" must be present, or the parse fails. Count must not
	/// exceed kMaxParticleCount, because particles are read straight into the preallocated slots.
	/// Densities are not stored; the next pressure pass recomputes them.
	/// </summary>
	public void LoadInitialState()
	{
		Init();

		Hashtable aMap = NoFileJSON.JSONDecode(File.ReadAllText("Assets" + mDir + "InitialState")) as Hashtable;

		string aKeyString = "";

		// add particle count
		mParticleCount = int.Parse(aMap["Count"].ToString());

		// add particles
		for (int index = 0; index < mParticleCount; ++index)
		{
			aKeyString = index.ToString();
			Particle aParticle = mParticles[index];
			aParticle.mX = float.Parse(aMap[aKeyString + "X"].ToString());
			aParticle.mY = float.Parse(aMap[aKeyString + "Y"].ToString());
			aParticle.mU = float.Parse(aMap[aKeyString + "U"].ToString());
			aParticle.mV = float.Parse(aMap[aKeyString + "V"].ToString());
			aParticle.mP = float.Parse(aMap[aKeyString + "P"].ToString());
			aParticle.mNearP = float.Parse(aMap[aKeyString + "NP"].ToString());
			aParticle.mM = float.Parse(aMap[aKeyString + "M"].ToString());
		}

	}

	/// <summary>
	/// Draws each live particle as a white wire circle of kParticleRadius in the z = 0 plane. It
	/// returns early before Init has run, because the arrays are still null.
	/// </summary>
	void OnDrawGizmos()
	{
		if (mParticles == null)
		{
			return;
		}

		Gizmos.color = Color.magenta;

		Color aWhite = Color.white;

		for (int aIndex = 0; aIndex < mParticleCount; ++aIndex)
		{

			Particle aParticle = mParticles[aIndex];
			Gizmos.color = aWhite;
			Gizmos.DrawWireSphere(new Vector3(aParticle.mX, aParticle.mY, 0), kParticleRadius);

		}

	}

	/// <summary>
	/// Discards all particles by allocating fresh arrays of kMaxParticleCount entries and filling
	/// them with new objects, so later passes can index any slot without allocating. It also
	/// rewinds the bake counter and any attached animation clip to time zero.
	/// </summary>
	public void Init()
	{
		System.GC.Collect();
		mParticles = new Particle[kMaxParticleCount];
		mNeighbours = new Neighbours[kMaxParticleCount];
		mPrevPos = new Vector2[kMaxParticleCount];
		mRelaxedPos = new Vector2[kMaxParticleCount];

		mParticleCount = 0;
		mBakeCount = 0;

		for (int index = 0; index < mParticles.Length; ++index)
		{
			mParticles[index] = new Particle();
		}

		for (int index = 0; index < mNeighbours.Length; ++index)
		{
			mNeighbours[index] = new Neighbours();
		}

		Animation aAnimation = GetComponent<Animation>();

		if (aAnimation != null && aAnimation.clip != null)
		{
			aAnimation[aAnimation.clip.name].time = 0;
		}

	}


	/// <summary>
	/// Stores the full state of every live particle under "&lt;index&gt;" plus X, Y, U, V, P, NP
	/// and M, together with "Count", in the InitialState file that LoadInitialState reads back.
	/// </summary>
	public void SaveInitialState()
	{
		// create hashtable 
		Dictionary<string, string> aMap = new Dictionary<string, string>();

		// add particle count
		aMap.Add("Count", mParticleCount.ToString());

		// add particles
		string aKeyString = "";
		for (int index = 0; index < mParticleCount; ++index)
		{
			aKeyString = index.ToString();
			Particle aParticle = mParticles[index];
			aMap.Add(aKeyString + "X", aParticle.mX.ToString());
			aMap.Add(aKeyString + "Y", aParticle.mY.ToString());
			aMap.Add(aKeyString + "U", aParticle.mU.ToString());
			aMap.Add(aKeyString + "V", aParticle.mV.ToString());
			aMap.Add(aKeyString + "P", aParticle.mP.ToString());
			aMap.Add(aKeyString + "NP", aParticle.mNearP.ToString());
			aMap.Add(aKeyString + "M", aParticle.mM.ToString());
		}

		string aJSONString = NoFileJSON.JSONEncode(aMap);

		File.WriteAllText("Assets" + mDir + "InitialState", aJSONString);
	}

	///////////////////////////

	public void Step()
	{
		// Step does nothing until Init has allocated the arrays.
		if (mParticles == null)
		{
			return;
		}

		mIsUpdating = true;

		int aStep = 0;

		// Each sub-step runs gravity, then a predicted move that records previous positions, then
		// density and neighbour lists at the predicted positions. Relaxation then writes back
		// positions and derives velocity, and finally the boundary pass overrides velocity for
		// particles outside the box so the next move carries them back.
		while (aStep < kSubSteps)
		{
			UpdateForces();
			UpdatePosition();
			UpdatePressure();
			UpdateRelaxedPosition();
			UpdateBoundryCollisions();

			aStep++;
		}

		mIsUpdating = false;
	}

	/// <summary>
	/// Positions are not clamped. Instead, a particle outside the box gets a velocity of ten times
	/// its distance past the wall, pointing back in. For example, mX = 10.2 with the right bound at
	/// 10 gives mU = -2, which the next move turns into a step of about -0.0095.
	/// </summary>
	private void UpdateBoundryCollisions()
	{
		Particle aParticle;
		float aSlowdown = 10.0f;
		for (int index = 0; index < mParticleCount; ++index)
		{
			aParticle = mParticles[index];

			if(aParticle.mX > mUpperRightBounds.x)
			{
				aParticle.mU = aSlowdown * (mUpperRightBounds.x - aParticle.mX);
			}
			else if(aParticle.mX < mLowerLeftBounds.x)
			{
				aParticle.mU = aSlowdown * (mLowerLeftBounds.x - aParticle.mX);
			}

			if (aParticle.mY > mUpperRightBounds.y)
			{
				aParticle.mV = aSlowdown * (mUpperRightBounds.y - aParticle.mY);
			}
			else if (aParticle.mY < mLowerLeftBounds.y)
			{
				aParticle.mV = aSlowdown * (mLowerLeftBounds.y - aParticle.mY);
			}

		}

	}
	/// <summary>
	/// Applies the gravity.
	/// </summary>
	private void UpdateForces()
	{
		// Update particles from gravity
		for (int index = 0; index < mParticleCount; ++index)
		{
			// Gravity of 9.8 lowers vertical velocity by about 0.0467 per sub-step.
			mParticles[index].mV -= 9.8f * kDt;
		}
	}


	/// <summary>
	/// Moves to position based on velocity
	/// </summary>
	private void UpdatePosition()
	{
		// Move particles based on allocities
		{
			Particle aLeft;
			for (int index = 0; index < mParticleCount; index++)
			{
				aLeft = mParticles[index];
				// Saved before moving, so UpdateRelaxedPosition can later set velocity to the
				// whole displacement of this sub-step divided by kDt.
				mPrevPos[index].x = aLeft.mX;
				mPrevPos[index].y = aLeft.mY;

				aLeft.mX += kDt * aLeft.mU;
				aLeft.mY += kDt * aLeft.mV;
			}
		}
	}

	/// <summary>
	/// For every particle, sums density and near density over all other particles within kH, an
	/// all-pairs scan of mParticleCount squared checks per sub-step. It also records up to
	/// kMaxNeighbourCount of those neighbours with their distances.
	/// </summary>
	private void UpdatePressure()
	{
		// Update pressure / near-pressure - separate force in different density *fields*
		float aDensity = 0;
		float aNearDensity = 0;

		Particle aLeft, aRight;

		for (int index = 0; index < mParticleCount; ++index)
		{
			aLeft = mParticles[index];
			mNeighbours[index].count = 0;

			aDensity = 0; aNearDensity = 0;
			for (int subIndex = 0; subIndex < mParticleCount; subIndex++)
			{
				aRight = mParticles[subIndex];

				if (aRight == aLeft)
				{
					continue;
				}

				float aDx = aRight.mX - aLeft.mX;
				float aDy = aRight.mY - aLeft.mY;
				float aDist2 = (aDx * aDx + aDy * aDy);

				// Skipping coincident pairs keeps aDist nonzero for the division in the relaxation
				// pass.
				if (aDist2 < kEpsilon2)
				{
					continue;
				}

				if (aDist2 > (kH * kH)) // Check if inside radius
				{
					continue;
				}

				var aDist = (float)Math.Sqrt(aDist2);

				// Polynomial smoothing filter
				var aDDist = 1.0f - aDist / kH;
				// The weight falls from 1 at zero distance to 0 at kH. For example, a neighbour of
				// mass 0.1 at distance 0.15 gives 0.5, adding 0.1 × 0.125 × 35.37 ≈ 0.44 to
				// density and 0.1 × 0.0625 × 53.05 ≈ 0.33 to near density.
				aDensity += aRight.mM * aDDist * aDDist * aDDist * kNorm;
				aNearDensity += aRight.mM * aDDist * aDDist * aDDist * aDDist * kNearNorm;

				// add to our neighbour list so we don't have to recompute this for the relaxtion step


				if (mNeighbours[index].count >= kMaxNeighbourCount)
				{
					continue;
				}

				mNeighbours[index].particles[mNeighbours[index].count] = aRight;
				mNeighbours[index].r[mNeighbours[index].count] = aDist;
				mNeighbours[index].count++;
			}


			aLeft.mDensity = aDensity;
			aLeft.mNearDensity = aNearDensity;

			// Calculate the pressure for kernel
			aLeft.mP = kStiffness * (aDensity - aLeft.mM * kRestDensity);
			// Near pressure is never negative, so it only pushes neighbours apart, while mP goes
			// negative below rest density and draws them together.
			aLeft.mNearP = kNearStiffness * aNearDensity;
		}

	}

	/// <summary>
	/// Computes each particle's relaxed position from its stored neighbour list, then commits all
	/// of them at once and sets velocity from the net change since mPrevPos.
	/// </summary>
	private void UpdateRelaxedPosition()
	{

		// Update the position based on relaxed pressure
		{
			Particle aLeft;
			Particle aRight;
			for (int index = 0; index < mParticleCount; index++)
			{
				aLeft = mParticles[index];

				float aX = aLeft.mX;
				float aY = aLeft.mY;

				for (int subIndex = 0; subIndex < mNeighbours[index].count; ++subIndex)
				{
					aRight = mNeighbours[index].particles[subIndex];

					float aDist = mNeighbours[index].r[subIndex];

					float aDx = aRight.mX - aLeft.mX;
					float aDy = aRight.mY - aLeft.mY;

					float aDDist = 1.0f - aDist / kH;

					// This is the real position update here
					var aDisplacement = kDt2 *
						((aLeft.mNearP + aRight.mNearP) * aDDist * aDDist * aDDist * kNearNorm +
						 (aLeft.mP + aRight.mP) * aDDist * aDDist * kNorm) / 2.0f;

					// Positive combined pressure moves this particle away from the neighbour along
					// the unit direction aDx / aDist, scaled down by its own mass. Negative
					// pressure moves it toward the neighbour.
					aX -= (aDisplacement * aDx) / (aDist * aLeft.mM);
					aY -= (aDisplacement * aDy) / (aDist * aLeft.mM);

					// surface tension / cohesion
					if (aLeft.mM == aRight.mM)   // Only if it's the same particle
					{
						// Cohesion pulls toward neighbours of exactly equal mass, more strongly
						// the closer they are; aDx here is not normalised.
						aX += (kSurfaceTension / aLeft.mM) * aRight.mM * aDDist * aDDist * kNorm * aDx;
						aY += (kSurfaceTension / aLeft.mM) * aRight.mM * aDDist * aDDist * kNorm * aDy;
					}


					// Viscocity
					var aRelU = aLeft.mU - aRight.mU;
					var aRelV = aLeft.mV - aRight.mV;

					// Dot product of the relative velocity with the offset to the neighbour. It is
					// positive only while the pair is closing in, so viscosity never acts on
					// separating particles.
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

						// The impulse is multiplied by kDt again to become a position change,
						// which turns back into a velocity change once the commit divides by kDt.
						aX -= aImpulse * aDx * kDt;
						aY -= aImpulse * aDy * kDt;
					}

				}

				mRelaxedPos[index].x = aX;
				mRelaxedPos[index].y = aY;
			}
		}


		// The commit runs only after every relaxed position is known. Velocity becomes the total
		// displacement since mPrevPos over kDt, folding gravity, pressure, cohesion and viscosity
		// into one value.
		for (int index = 0; index < mParticleCount; ++index)
		{
			Particle aLeft = mParticles[index];

			// Update position
			aLeft.mX = mRelaxedPos[index].x;
			aLeft.mY = mRelaxedPos[index].y;

			aLeft.mU = (aLeft.mX - mPrevPos[index].x) / kDt;
			aLeft.mV = (aLeft.mY - mPrevPos[index].y) / kDt;
		}
	}

	#endregion
}
