/*
 * Folds successive spectra into one cumulative spectrogram line. The normal strategy keeps the
 * latest spectrum, max and min hold keep each point's extreme, and average keeps a running mean.
 * numberAdded counts the lines including the current one, and at 1 each strategy copies the
 * spectrum outright. Input that fails validation is ignored without any error.
 */
using System;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class LineCompressionBase
	{
        public LineCompressionBase() { }
		/// <summary>
		/// Fails on a null argument, or on a length mismatch once lines have been added; the first
		/// add (numberAdded 1) may change the length.
		/// </summary>
		protected bool ValidateParameters(Zalrotor.RF.RSA.Shared.FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (cumulativeLine == null || addedSpectrum == null ||
				(addedSpectrum.Count != cumulativeLine.Count && numberAdded > 1))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Copies the added line's values only for the first line; later lines leave the cumulative
		/// values unchanged.
		/// </summary>
		protected void SetScalarValues(SpectrogramLine addedLine, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (numberAdded == 1)
			{
				cumulativeLine.SetValues(addedLine);
			}
		}
	}

	public class NormalLineCompression : LineCompressionBase, ISpectrogramLineCompression
	{
		public NormalLineCompression() { }

		public void AddLine(Zalrotor.RF.RSA.Shared.FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (!ValidateParameters(addedSpectrum, cumulativeLine, numberAdded))
			{
				return;
			}

			// Each call replaces the cumulative spectrum, whatever the count.
			cumulativeLine.SetSpectrum(addedSpectrum);
		}
	}

	public class MaxHoldLineCompression : LineCompressionBase, ISpectrogramLineCompression
	{
        public MaxHoldLineCompression() { }

		public void AddLine(Zalrotor.RF.RSA.Shared.FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (!ValidateParameters(addedSpectrum, cumulativeLine, numberAdded))
			{
				return;
			}

			if (numberAdded == 1)
			{
				cumulativeLine.SetSpectrum(addedSpectrum);
				return;
			}


			// Validation has already matched the two lengths, so indexing the cumulative line with
			// the added spectrum's count stays in range.
			for (int i = 0; i < addedSpectrum.Count; i++)
			{
				cumulativeLine.SetPoint(i, Math.Max(addedSpectrum[i], cumulativeLine[i]));
			}
		}
	}

	public class MinHoldLineCompression : LineCompressionBase, ISpectrogramLineCompression
	{
        public MinHoldLineCompression() { }

		public void AddLine(Zalrotor.RF.RSA.Shared.FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (!ValidateParameters(addedSpectrum, cumulativeLine, numberAdded))
			{
				return;
			}

			if (numberAdded == 1)
			{
				cumulativeLine.SetSpectrum(addedSpectrum);
				return;
			}            

			for (int i = 0; i < addedSpectrum.Count; i++)
			{
				cumulativeLine.SetPoint(i, Math.Min(addedSpectrum[i], cumulativeLine[i]));
			}
		}
	}

	public class AverageLineCompression : LineCompressionBase, ISpectrogramLineCompression
	{
        public AverageLineCompression() { }

		public void AddLine(Zalrotor.RF.RSA.Shared.FloatArray addedSpectrum, SpectrogramLine cumulativeLine, int numberAdded)
		{
			if (!ValidateParameters(addedSpectrum, cumulativeLine, numberAdded))
			{
				return;
			}

            if (numberAdded == 1)
            {
                cumulativeLine.SetSpectrum(addedSpectrum);
                return;
            }

            // Running mean: a cumulative 4 with n equal to 3 and a new value of 10 gives (10 + 2 ×
            // 4) / 3 = 6.
            float n = numberAdded;
			for (int i = 0; i < addedSpectrum.Count; i++)
			{
				float val = ((addedSpectrum[i] + (n - 1.0f) * cumulativeLine[i]) / n);
				cumulativeLine.SetPoint(i, val);
			}
		}
	}
}
