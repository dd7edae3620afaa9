/*
 * Tests the membrane simulation's helpers on their own: segment and curve math in AdvancedMath,
 * making and reusing particles in ParticleFactory, and VoltageTracker's reading between its
 * points. Each test starts on a freshly reset engine.
 */
using Behaviors.Steering;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Rules of the membrane simulation's helpers that the rest of the simulation rests on.</summary>
	public class SimulationTests
	{
		public SimulationTests()
		{
			// xUnit builds a new instance for every test, so this reset runs before each one and
			// the GameObject that the factory test adds is not carried into the next test.
			EngineHost.Reset();
		}

		[Fact]
		public void AdvancedMathIntersectsTwoSegments()
		{
			// The first pair are the diagonals of the square from (0,0) to (2,2) and cross at
			// (1,1). The second pair both have slope 1 and are offset by 2 along x, so they never
			// meet.
			Assert.True(AdvancedMath.LineSegIntersect(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
			Assert.False(AdvancedMath.LineSegIntersect(new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 0), new Vector2(3, 1)));

			// Two points give the lines y = x and y = 2 - x. Solving x = 2 - x gives (1, 1), the
			// same crossing the segment test finds.
			AdvancedMath.CoEffs a = AdvancedMath.SolvePolynomial(new Vector2[] { new Vector2(0, 0), new Vector2(2, 2) });
			AdvancedMath.CoEffs b = AdvancedMath.SolvePolynomial(new Vector2[] { new Vector2(0, 2), new Vector2(2, 0) });
			Vector2 p = AdvancedMath.GetIntersection(a, b);
			Assert.Equal(1f, p.x, 3);
			Assert.Equal(1f, p.y, 3);
		}

		[Fact]
		public void AdvancedMathFitsACurveThroughItsPoints()
		{
			// The points (-4,4), (0,0) and (2,1) all lie on y = x²/4, and xDirection marks a fit
			// of y as a function of x.
			Vector2[] pts = { new Vector2(-4, 4), new Vector2(0, 0), new Vector2(2, 1) };
			AdvancedMath.CoEffs c = AdvancedMath.SolvePolynomial(pts);
			Assert.True(c.xDirection);
			Assert.Equal(4f, AdvancedMath.GetPolynomialValue(4f, c), 2);              // y = x^2 / 4
			// The derivative of x²/4 is x/2, which is 2 at x = 4.
			Assert.Equal(2f, AdvancedMath.GetPolynomialValue(4f, AdvancedMath.GetDeriviative(c)), 2);
			// At x = 1 the curve is at 0.25, so (1,2) is above it (1) and (1,0) is below it (-1).
			Assert.Equal(1, AdvancedMath.isPointOnAboveBelowLine(new Vector2(1, 2), c));
			Assert.Equal(-1, AdvancedMath.isPointOnAboveBelowLine(new Vector2(1, 0), c));

			// a vertical membrane is x = f(y)
			AdvancedMath.CoEffs v = AdvancedMath.SolvePolynomial(new Vector2[] { new Vector2(1, -5), new Vector2(1, 5) });
			Assert.False(v.xDirection);
			// With a step of 0.01, the approximate length from (1,-5) to (1,5) comes out as 10.
			Assert.Equal(10f, AdvancedMath.GetLineLengthDirvAprox(new Vector2[] { new Vector2(1, -5), new Vector2(1, 5) }, v, 0.01f), 2);
			// Starting at (1,0) and moving a length of 2 along the line x = 1 lands at y = 2.
			Assert.Equal(2f, AdvancedMath.GetPosOnLineFromLength(new Vector2(1, 0), v, 2f, 0.01).y, 1);
		}

		[Fact]
		public void ParticleFactoryMakesAndPoolsAParticle()
		{
			// The factory component is put into the scene before any static ParticleFactory call
			// in this test.
			new GameObject("factory").AddComponent<ParticleFactory>();
			STMolecule m = ParticleFactory.make(ParticleFactory.ParticleEnum.Na);
			Assert.Equal(ParticleFactory.ParticleEnum.Na, m.type);
			Assert.Equal(1, m.charge);
			Assert.True(ParticleFactory.particleDictionaryEnum.ContainsKey(ParticleFactory.ParticleEnum.Ca));

			GameObject go = m.gameObject;
			// A returned particle is deactivated. The next make for the same type hands back that
			// same instance and activates it again.
			ParticleFactory.PoolsEnum[ParticleFactory.ParticleEnum.Na].ReturnObjectToPool(go);
			Assert.False(go.activeSelf);
			Assert.Same(m, ParticleFactory.make(ParticleFactory.ParticleEnum.Na));
			Assert.True(go.activeSelf);
		}

		[Fact]
		public void VoltageTrackerInterpolatesBetweenItsPoints()
		{
			// Readings at -20 and 25 give back the two voltages passed in, and 0 gives -20, which
			// is halfway between 40 and -80.
			VoltageTracker t = new VoltageTracker(10, 10, 40f, -80f);
			Assert.Equal(-80f, t.getVoltage(-20));
			Assert.Equal(-20f, t.getVoltage(0), 3);
			Assert.Equal(40f, t.getVoltage(25));
		}
	}
}
