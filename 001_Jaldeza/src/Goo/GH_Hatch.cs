/*
 * Wraps a Rhino hatch for Grasshopper and keeps its pattern name in the PatternName user string.
 * The previews shade the exploded breps and draw the outer and inner boundary curves. Transform
 * builds a new hatch from transformed copies of those curves and carries over the scale, rotation
 * and pattern name. The bounding box comes from the hatch geometry.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Linq;

namespace Jaldeza.Goo
{
	public class GH_Hatch : GH_GeometricGoo<Hatch>, IGH_PreviewData
	{
		public GH_Hatch()
		{ }

		/// <summary>
		/// A null hatch leaves the wrapper empty. The hatch is wrapped, not copied, so the wrapper
		/// shares it with the caller.
		/// </summary>
		public GH_Hatch(Hatch hatch)
		{
			if (hatch == null)
				return;
			Value = hatch;
		}
		public GH_Hatch(GH_Hatch hatchGoo)
		{
			if (hatchGoo?.Value != null)
			{
				// ** требуется обязательное приведение типов
				Value = (hatchGoo.Value as GeometryBase).Duplicate() as Hatch; // важно! clone and duplicate продуцируют 
				// разные результаты!
				// Плохо, если требуется ДУБЛИКАТ а используется Clone

			}
		}
		#region properties
		public override Rhino.Geometry.BoundingBox Boundingbox
		{
			get
			{
				return CalulateBoundingBox();
			}
		}

		private BoundingBox CalulateBoundingBox()
		{
			if (Value == null)
				return BoundingBox.Unset;
			return Value.GetBoundingBox(false);
		}

		public override bool IsValid
		{
			get { return Value != null; }
		}
		public override string TypeName
		{
			get
			{
				return "Robohatch";
			}
		}
		public override string TypeDescription
		{
			get
			{
				return "Robohatch: Rhino.Geometry.Hatch with Goo";
			}
		}

		// IGH_PreviewData interface
		public BoundingBox ClippingBox => Boundingbox;
		#endregion properties


		#region overrides
		public void DrawViewportMeshes(GH_PreviewMeshArgs args)
		{
			// An empty wrapper draws nothing.
			if (Value == null)
				return;
			// Explode returns the hatch's pieces, and only the Brep pieces are shaded with the
			// preview material.
			var hatchBrepes = Value.Explode();
			foreach (var element in hatchBrepes)
			{
				if (element is Brep)
					args.Pipeline.DrawBrepShaded(element as Brep, args.Material);
			}
		}

		public void DrawViewportWires(GH_PreviewWireArgs args)
		{
			if (Value == null)
				return;
			// Get3dCurves(true) gives the outer loops and false gives the inner ones, so both
			// kinds are drawn.
			var outerCurves = Value.Get3dCurves(true);
			var innerCurves = Value.Get3dCurves(false);
			var curves = outerCurves.Concat(innerCurves);
			foreach (var curve in curves.ToList())
			{
				args.Pipeline.DrawCurve(curve, args.Color);
			}
		}
		public override IGH_GeometricGoo DuplicateGeometry()
		{
			return new GH_Hatch(this);
		}
		public override BoundingBox GetBoundingBox(Transform xform)
		{
			return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
		}
		public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
		{
			return new GH_Hatch(this);
		}
		public override string ToString()
		{
			if (Value == null)
				return string.Empty;
			var patternName = Value.GetUserString("PatternName");
			var scale = Value.PatternScale;
			var rotation = Value.PatternRotation;
			return $"Робоштриховка: pattern: {patternName}, scale: {scale}, rotation: {rotation}";
		}
		/// <summary>
		/// Rather than transforming the hatch itself, this collects the outer and inner boundary
		/// curves, transforms duplicates of them, and calls Hatch.Create with the old rotation and
		/// scale. The result uses pattern index 0. Only the first created hatch is kept, and the
		/// PatternName string is set back on it.
		/// </summary>
		public override IGH_GeometricGoo Transform(Transform xform)
		{
			if (Value == null)
				return null;
			var hatchPatternIndex = 0; //solid
			var tolerance = 0.01;
			// This wraps the same hatch without copying it, and the hatch is only read here.
			var hatch = new GH_Hatch(Value).Value;
			var patternName = hatch.GetUserString("PatternName");
			var scale = hatch.PatternScale;
			var rotation = hatch.PatternRotation;
			var outerCurves = hatch.Get3dCurves(true);
			var innerCurves = hatch.Get3dCurves(false);
			var curves = outerCurves.Concat(innerCurves)
				.ToList()
				.Select(b => b.DuplicateCurve())
				.ToList();
			// Curve.Transform changes each duplicate in place, so curves holds the moved
			// boundaries when it is passed to Hatch.Create; the list collects the returned flags.
			var ress = curves.Select(b => b.Transform(xform)).ToList();
			var newHatch = Hatch.Create(curves, hatchPatternIndex, rotation, scale, tolerance).FirstOrDefault();
			newHatch.SetUserString("PatternName", patternName);

			return new GH_Hatch(newHatch);
		}


		#endregion overrides
	}
}
