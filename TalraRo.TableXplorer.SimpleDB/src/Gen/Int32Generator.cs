using M = TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen {
  [GeneratorDescriptionAttribute(
    Guid = "{89073F2B-649C-49bf-85D3-21D2BF40E186}",
    ResourceName = "Int32GeneratorName",
    ParametersType = typeof(Int32GeneratorParameters))]
  class Int32Generator : BaseGenerator {

    private int? m_seqValue;

    /// <summary>
    /// Low equal to High is allowed and yields that single value.
    /// </summary>
    private bool IsValid(Int32GeneratorParameters p) {
      return p.High >= p.Low;
    }

    public override bool IsValid() {
      var p = Parameters.As<Int32GeneratorParameters>();
      if (!IsValid(p)) {
        Error = M.Error.MinValueIsGreaterThanMaxValue;
        return false;
      }

      return true;
    }

    public override void Reset() {
      base.Reset();
      m_seqValue = null;
    }

    /// <summary>
    /// Sequential mode starts at Low for a positive step and at High for a negative one, then wraps
    /// within the range.
    /// </summary>
    public override string Next() {
      var p = Parameters.As<Int32GeneratorParameters>();
      if (!IsValid(p)) {
        return null;
      }

      if (p.IsSequential) {
        if (p.Low == p.High) {
          return p.Low.ToString();
        }

        if (!m_seqValue.HasValue) {
          m_seqValue = p.Increment < 0 ? p.High : p.Low;
        }
        var value = m_seqValue.Value;
        // The step is cast to short, so increments beyond ±32767 are truncated before being added.
        m_seqValue += (short)p.Increment;
        if (p.Increment > 0) {
          while (m_seqValue.Value > p.High) {
            // Wraps past High back to Low: range 1..10, value 9, step 3 gives 12, which becomes 12
            // - 10 + 1 - 1 = 2.
            m_seqValue = m_seqValue.Value - p.High + p.Low - 1;
          }
        } else {
          while (m_seqValue.Value < p.Low) {
            m_seqValue = p.High - (p.Low - m_seqValue.Value) + 1;
          }
        }
        return value.ToString();
      }

      // NextDouble is below 1, so the offset runs from 0 to High - Low and random mode returns
      // Low to High inclusive.
      return ((int)(p.Low + (long)(Random.NextDouble() * ((long)p.High - p.Low + 1)))).ToString();
    }

  }
}
