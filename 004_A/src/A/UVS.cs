/*
 * Produces candidate label placements as NJE lists for a label, given its RQE and an optional QQE
 * to switch to. The entry S keeps the current box, asks the model's Z for candidates, or, when a
 * model counts as free, spreads candidate boxes in columns left and right of the node bounds and
 * in rows above and below. When a different target model is given, candidates are generated under
 * that model and then mapped back through the original one.
 */
using System;

namespace A
{
	internal class UVS
	{
		private static readonly FQE TestBounds = new VQE(0d, 0d, 30d, 30d);

		private static readonly TY[] TestBoxes = new TY[]
		{
			new TY(15d, 5d, 30d, 10d, 1d, 0d),
			new TY(-15d, -15d, 100d, 30d, 0.5, 0.5),
			new TY(50d, 90d, 40d, 15d, 0d, -1d)
		};

		private UVS()
		{
		}

		internal static MBE S(FZE graph, KSE label, RQE parameter, QQE targetModel, bool keepPosition)
		{
			MBE result = new MBE();
			FQE ownerBox = graph.IC(label);
			QQE model = parameter.V;

			object modelParameter;
			// A null F falls back to the model's V, or to null when there is no model.
			if (parameter.F == null)
			{
				modelParameter = model != null ? model.V : null;
			}
			else
			{
				modelParameter = parameter.F;
			}

			TY box;
			if (model == null)
			{
				box = parameter.K;
			}
			else
			{
				box = model.I(parameter.K.DE, ownerBox, modelParameter);
			}

			if (keepPosition)
			{
				result.M(new NJE(box, modelParameter, parameter, false));
				return result;
			}

			// Compares by reference: the same QQE, or no target, means no conversion is needed.
			if (targetModel == null || (object)targetModel == (object)model)
			{
				result.D(GetCandidates(graph, label, parameter, model));
				return result;
			}

			object targetParameter = targetModel.Q(box, ownerBox);
			// The converted PJE keeps the original K box but carries the target model and its Q
			// result.
			RQE converted = CreateParameter(parameter.K, targetModel, targetParameter);
			MBE candidates = GetCandidates(graph, label, converted, targetModel);
			JU iterator = candidates.JE();
			while (iterator.O)
			{
				NJE candidate = (NJE)iterator.SE;
				result.M(ConvertCandidate(candidate, parameter, model, ownerBox));
				iterator.G();
			}
			return result;
		}

		private static MBE CreateSurroundingCandidates(FZE graph, KSE label, RQE parameter)
		{
			return CreateSurroundingCandidates(graph, label, parameter, 4d);
		}

		private static MBE GetCandidates(FZE graph, KSE label, RQE parameter, QQE model)
		{
			FQE ownerBox = graph.IC(label);

			// No model, or a model that reproduces arbitrary boxes, gets generic surrounding
			// candidates at distance 4. Other models supply their own through Z.
			if (model == null || IsFreeModel(model))
			{
				return CreateSurroundingCandidates(graph, label, parameter);
			}
			return model.Z(parameter, ownerBox);
		}

		private static MBE CreateSurroundingCandidates(FZE graph, KSE label, RQE parameter, double distance)
		{
			MBE result = new MBE();
			TY template = parameter.K;
			LY labelSize = parameter.R;
			QQE model = parameter.V;
			FQE ownerBox = graph.IC(label);
			AY nodeBounds = graph.PN(label);
			// The side columns are capped by graph size through GetCandidateCount, while the rows
			// further down are capped at a fixed 15.
			int maxCount = GetCandidateCount(graph);

			int count = MAC.S(Math.Max(3d, ((LY)nodeBounds).P / labelSize.P));
			count = Math.Min(count, maxCount);
			// Columns run from y = FS down to where a label ends flush with the node's far edge,
			// in count - 1 gaps. For example, node height 50, label height 10 and count 5 give a
			// step of 10.
			double step = (((LY)nodeBounds).P - labelSize.P) / (count - 1);
			double left = nodeBounds.KS - distance - labelSize.S;
			double right = nodeBounds.KS + ((LY)nodeBounds).S + distance;
			double y = nodeBounds.FS;
			for (int i = 0; i < count; i++)
			{
				RY leftLocation = new RY(left, y);
				TY leftBox = new TY(template);
				// ES receives the location shifted by half the label size, so the location acts as
				// the label's corner.
				leftBox.ES(leftLocation.T + labelSize.HE * 0.5, leftLocation.R + labelSize.UE * 0.5);
				object modelParameter = model != null ? model.Q(leftBox, ownerBox) : null;
				NJE candidate = new NJE(leftBox, modelParameter, parameter, false);
				result.M(candidate);

				RY rightLocation = new RY(right, y);
				TY rightBox = new TY(template);
				rightBox.ES(rightLocation.T + labelSize.HE * 0.5, rightLocation.R + labelSize.UE * 0.5);
				modelParameter = model != null ? model.Q(rightBox, ownerBox) : null;
				candidate = new NJE(rightBox, modelParameter, parameter, false);
				result.M(candidate);

				y += step;
			}

			count = MAC.S(Math.Max(3d, ((LY)nodeBounds).S / labelSize.S + 2d));
			count = Math.Min(count, 15);
			// Rows run from one label width before the node to one label width past it. For
			// example, node width 60, label width 20 and count 5 give a step of 80 / 4 = 20.
			step = (((LY)nodeBounds).S + labelSize.S) / (count - 1);
			double top = nodeBounds.FS - distance - labelSize.P;
			double bottom = nodeBounds.FS + ((LY)nodeBounds).P + distance;
			double x = nodeBounds.KS - labelSize.S;
			for (int i = 0; i < count; i++)
			{
				RY topLocation = new RY(x, top);
				TY topBox = new TY(template);
				topBox.ES(topLocation.T + labelSize.HE * 0.5, topLocation.R + labelSize.UE * 0.5);
				object modelParameter = model != null ? model.Q(topBox, ownerBox) : null;
				NJE candidate = new NJE(topBox, modelParameter, parameter, false);
				result.M(candidate);

				RY bottomLocation = new RY(x, bottom);
				TY bottomBox = new TY(template);
				bottomBox.ES(bottomLocation.T + labelSize.HE * 0.5, bottomLocation.R + labelSize.UE * 0.5);
				modelParameter = model != null ? model.Q(bottomBox, ownerBox) : null;
				candidate = new NJE(bottomBox, modelParameter, parameter, false);
				result.M(candidate);

				x += step;
			}

			return result;
		}

		/// <summary>
		/// With no original model, the candidate box is kept with a null parameter. Otherwise the
		/// box is re-expressed through Q and rebuilt by the original model's I.
		/// </summary>
		private static NJE ConvertCandidate(NJE candidate, RQE parameter, QQE model, FQE ownerBox)
		{
			if (model == null)
			{
				return new NJE(candidate.VS, null, parameter, false);
			}
			object modelParameter = model.Q(candidate.VS, ownerBox);
			TY box = model.I(candidate.VS.DE, ownerBox, modelParameter);
			return new NJE(box, modelParameter, parameter, false);
		}

		private static RQE CreateParameter(TY box, QQE model, object modelParameter)
		{
			PJE result = new PJE();
			result.V = model;
			result.F = modelParameter;
			result.K = box;
			return result;
		}

		private static bool IsFreeModel(QQE model)
		{
			if (model is PME)
			{
				return true;
			}
			for (int i = 0; i < TestBoxes.Length; i++)
			{
				object modelParameter = model.Q(TestBoxes[i], TestBounds);
				TY box = model.I(TestBoxes[i].DE, TestBounds, modelParameter);
				if (!TY.TE(TestBoxes[i], box, 1d))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A graph.BS of up to 100 allows 15, up to 500 allows 10, and anything larger allows 5.
		/// </summary>
		private static int GetCandidateCount(FZE graph)
		{
			int count = 15;
			if (graph.BS <= 100)
			{
				return count;
			}
			if (graph.BS <= 500)
			{
				count = 10;
			}
			else
			{
				count = 5;
			}
			return count;
		}
	}
}
