/*
 * A small action system. An Actor calls act on each of its actions every frame with that frame's
 * seconds, and an action returns true once it has ended. TemporalAction turns elapsed time into a
 * fraction from 0 to 1, shaped by an Interpolation, and passes it to update. The move, scale and
 * colour actions capture their start value in begin, so they run from wherever the object is when
 * they start. ActionSequence and ActionRunnable together let callers run code after a delay or an
 * animation.
 */
using UnityEngine;

namespace EvmeTo
{
	public delegate void Runnable ();

	public abstract class Action {
		// Runs the action for delta seconds; true once it has ended.
		public abstract bool act (Actor actor, float delta);
	}

	public class Interpolation {
		public static readonly Interpolation linear = new Interpolation (a => a);
		/// <summary>
		/// Eases in and out: 0 gives 0, 0.25 gives about 0.146, and 0.5 gives 0.5.
		/// </summary>
		public static readonly Interpolation sine = new Interpolation (a => (1 - Mathf.Cos (a * Mathf.PI)) / 2);
		System.Func<float, float> function;

		Interpolation (System.Func<float, float> function) {
			this.function = function;
		}

		public float apply (float a) {
			return function (a);
		}
	}

	// An action over duration seconds: begin on its first frame, then update with the part done.
	// A duration of 0 ends at once.
	public abstract class TemporalAction : Action {
		float duration, time;
		Interpolation interpolation;

		protected TemporalAction (float duration, Interpolation interpolation) {
			this.duration = duration;
			this.interpolation = interpolation ?? Interpolation.linear;
		}

		public override bool act (Actor actor, float delta) {
			// begin runs while no time has passed. An act with delta 0, as a sequence gives the
			// action after one that ends, leaves time at 0, so begin runs again on the next act.
			if (time == 0) {
				begin (actor);
			}
			time += delta;
			// Duration 0 is done on the first act. Otherwise the last update gets exactly 1, not
			// an overshoot such as 0.533 / 0.5.
			bool done = time >= duration;
			update (actor, done ? 1 : interpolation.apply (time / duration));
			return done;
		}

		protected virtual void begin (Actor actor) {
		}

		protected virtual void update (Actor actor, float percent) {
		}
	}

	public class ActionDelay : TemporalAction {
		public ActionDelay (float duration) : base (duration, null) {
		}
	}

	public class ActionMoveTo : TemporalAction {
		Vector3 start, end;

		public ActionMoveTo (float x, float y, float duration, Interpolation interpolation = null) : base (duration, interpolation) {
			end = new Vector3 (x, y, 0);
		}

		protected override void begin (Actor actor) {
			start = actor.transform.position;
			// Keeps the actor's depth, so only x and y move.
			end.z = start.z;
		}

		protected override void update (Actor actor, float percent) {
			actor.transform.position = start + (end - start) * percent;
		}
	}

	public class ActionScaleTo : TemporalAction {
		Vector3 start, end;

		public ActionScaleTo (float x, float y, float duration) : base (duration, null) {
			end = new Vector3 (x, y, 1);
		}

		protected override void begin (Actor actor) {
			start = actor.transform.localScale;
		}

		protected override void update (Actor actor, float percent) {
			actor.transform.localScale = start + (end - start) * percent;
		}
	}

	// Changes the colour of the actor's SpriteRenderer.
	public class ActionColorTo : TemporalAction {
		Color start, end;
		SpriteRenderer sprite;

		public ActionColorTo (float r, float g, float b, float a, float duration) : base (duration, null) {
			end = new Color (r, g, b, a);
		}

		protected override void begin (Actor actor) {
			sprite = actor.GetComponent<SpriteRenderer> ();
			// The actor's object must have a SpriteRenderer by the time the action begins.
			start = sprite.color;
		}

		protected override void update (Actor actor, float percent) {
			sprite.color = Color.Lerp (start, end, percent);
		}
	}

	public class ActionRunnable : Action {
		Runnable runnable;

		public ActionRunnable (Runnable runnable) {
			this.runnable = runnable;
		}

		public override bool act (Actor actor, float delta) {
			runnable ();
			return true;
		}
	}

	// Its actions one after another; the next starts in the frame the last one ends.
	public class ActionSequence : Action {
		Action[] actions;
		int index;

		public ActionSequence (params Action[] actions) {
			this.actions = actions;
		}

		public override bool act (Actor actor, float delta) {
			while (index < actions.Length) {
				if (!actions [index].act (actor, delta)) {
					return false;
				}
				index++;
				// Delta 0 keeps this frame's seconds from counting twice: after a 1-second delay
				// ends, the next action starts from zero time in the same frame.
				delta = 0;
			}
			return true;
		}
	}
}
