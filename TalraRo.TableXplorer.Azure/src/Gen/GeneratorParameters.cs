/*
 * Holds the user-editable settings for each kind of value generator, one class per generator, and
 * each class names the generator type that consumes it and the designer type that edits it. Every
 * notifying setter compares the new value with the stored one and raises PropertyChanged only on a
 * real change. Shared settings sit in abstract layers: a seed, a sequential flag, low and high
 * bounds with an increment, or a maximum length. Constructors set their defaults through the same
 * setters, after the base constructors have set theirs.
 */
using System;

using M = TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Infrastructure;
using System.IO;
using System.Reflection;

namespace TalraRo.TableXplorer.Azure.Gen {
  /// <summary>
  /// Root of the parameter hierarchy; GetGeneratorType and GetDesignerType let callers go from a
  /// parameter object to the classes that use and edit it.
  /// </summary>
  abstract class GeneratorParameters {
    private int m_seed;

    /// <summary>
    /// Raised with EventArgs.Empty by the notifying setters; it carries no property name, so
    /// listeners must re-read whatever they show.
    /// </summary>
    public event EventHandler<EventArgs> PropertyChanged;

    public abstract Type GetGeneratorType();

    public abstract Type GetDesignerType();

    /// <summary>
    /// Starts at zero; assigning the current value raises nothing.
    /// </summary>
    public int Seed {
      get { return m_seed; }
      set {
        if (m_seed != value) {
          m_seed = value;
          NotifyPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Downcast helper: returns null instead of throwing when this object is not a T.
    /// </summary>
    public T As<T>() where T : GeneratorParameters {
      return this as T;
    }

    protected virtual void OnNotifyPropertyChanged(EventArgs e) {
      // Copying the handler first keeps the null check and the call on the same delegate, even if
      // a listener unsubscribes in between.
      var h = PropertyChanged;
      if (h != null) {
        h(this, e);
      }
    }

    /// <summary>
    /// Public, so callers can raise the event without changing any value.
    /// </summary>
    public void NotifyPropertyChanged() {
      OnNotifyPropertyChanged(EventArgs.Empty);
    }

  }

  abstract class SeqGeneratorParameters : GeneratorParameters {
    private bool m_isSequential;

    /// <summary>
    /// Selects stepping through values in order instead of random picks in generators that read it,
    /// such as the Int32 generator.
    /// </summary>
    public bool IsSequential { 
      get { return m_isSequential; }
      set {
        if (m_isSequential != value) {
          m_isSequential = value;
          NotifyPropertyChanged();
        }
      }
    }
  }

  /// <summary>
  /// Bounds and step for range-based generators; T must be comparable because the High and Low
  /// setters use CompareTo to detect a change.
  /// </summary>
  abstract class MinMaxGeneratorParameters<T> : SeqGeneratorParameters where T : IComparable<T> {
    private const int DefaultIncrement = 1;
    /// <summary>
    /// Step for sequential mode; a negative value makes the Int32 generator count down from High.
    /// </summary>
    private int m_increment;
    private T m_high;
    private T m_low;

    public int Increment {
      get { return m_increment; }
      set {
        if (m_increment != value) {
          m_increment = value;
          NotifyPropertyChanged();
        }
      }
    }

    public T High {
      get { return m_high; }
      set {
        // CompareTo is used because T is only known to be IComparable<T>; before the first
        // assignment the stored value is default(T), such as 0 for int.
        if (m_high.CompareTo(value) != 0) {
          m_high = value;
          NotifyPropertyChanged();
        }
      }
    }

    public T Low {
      get { return m_low; }
      set {
        if (m_low.CompareTo(value) != 0) {
          m_low = value;
          NotifyPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Runs before the derived constructors, so Increment is already 1 when they set Low and High.
    /// </summary>
    public MinMaxGeneratorParameters() {
      Increment = DefaultIncrement;
    }
  }

  abstract class VariableLengthGeneratorParameters : GeneratorParameters {
    /// <summary>
    /// Default upper bound on generated length: 8 * 1024 = 8192.
    /// </summary>
    private const int DefaultMaxLength = 1024 * 8;
    private int m_maxLength;

    public int MaxLength {
      get { return m_maxLength; }
      set {
        if (m_maxLength != value) {
          m_maxLength = value;
          NotifyPropertyChanged();
        }
      }
    }

    public VariableLengthGeneratorParameters() {
      MaxLength = DefaultMaxLength;
    }
  }

  class Int32GeneratorParameters : MinMaxGeneratorParameters<int> {

    public Int32GeneratorParameters() {
      // Defaults give a range of 1 to 9999999.
      Low = 1;
      High = 9999999;
    }

    public override Type GetGeneratorType() {
      return typeof(Int32Generator);
    }

    public override Type GetDesignerType() {
      return typeof(Int32Designer);
    }
  }

  class Int64GeneratorParameters : MinMaxGeneratorParameters<long> {

    public Int64GeneratorParameters() {
      // Default range is 1 to 9999999999, beyond what an int can hold.
      Low = 1;
      High = 9999999999L;
    }

    public override Type GetGeneratorType() {
      return typeof(Int64Generator);
    }

    public override Type GetDesignerType() {
      return typeof(Int64Designer);
    }
  }

  class BooleanGeneratorParameters : GeneratorParameters {

    /// <summary>
    /// Has no settings of its own beyond Seed.
    /// </summary>
    public override Type GetGeneratorType() {
      return typeof(BooleanGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(BooleanDesigner);
    }
  }

  class GuidGeneratorParameters : SeqGeneratorParameters {
    public override Type GetGeneratorType() {
      return typeof(GuidGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(GuidDesigner);
    }
  }

  class BinaryGeneratorParameters : VariableLengthGeneratorParameters {

    public override Type GetGeneratorType() {
      return typeof(BinaryGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(BinaryDesigner);
    }
  }
  
  class DateTimeGeneratorParameters : MinMaxGeneratorParameters<DateTime> {

    public DateTimeGeneratorParameters() {
      // High is today's date at midnight and must be set first, because Low is computed from it as
      // the same day one year earlier.
      High = DateTime.Now.Date;
      Low = High.AddYears(-1);
    }

    public override Type GetGeneratorType() {
      return typeof(DateTimeGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(DateTimeDesigner);
    }
  }

  class DoubleGeneratorParameters : MinMaxGeneratorParameters<double> {

    public DoubleGeneratorParameters() {
      // Low keeps its default of 0.0, so the default range is 0.0 to 1.0.
      High = 1.0;
    }

    public override Type GetGeneratorType() {
      return typeof(DoubleGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(DoubleDesigner);
    }
  }

  class StringGeneratorParameters : VariableLengthGeneratorParameters {

    public override Type GetGeneratorType() {
      return typeof(StringGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(StringDesigner);
    }
  }

  class TextLinesGeneratorParameters : SeqGeneratorParameters {

    private string m_fileName;

    public string FileName {
      get { return m_fileName; }
      set {
        // The comparison ignores case, so a new value that differs only in letter case is ignored:
        // the old spelling stays stored and no event fires.
        if (!string.Equals(m_fileName, value, StringComparison.CurrentCultureIgnoreCase)) {
          m_fileName = value;
          NotifyPropertyChanged();
        }
      }
    }

    public override Type GetGeneratorType() {
      return typeof(TextLinesGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(TextLinesDesigner);
    }
  }

  class TextShuffleGeneratorParameters : VariableLengthGeneratorParameters {

    private string m_text;

    public string Text {
      get { return m_text; }
      set {
        if (!string.Equals(m_text, value, StringComparison.CurrentCulture)) {
          m_text = value;
          NotifyPropertyChanged();
        }
      }
    }

    public TextShuffleGeneratorParameters() {
      // Loads the default text from the manifest resource TextShuffleDefaultText.txt, scoped by
      // this type's namespace; if the resource is not embedded in this assembly the stream is null
      // and the StreamReader constructor throws.
      Text = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(TextShuffleGeneratorParameters), "TextShuffleDefaultText.txt")).ReadToEnd();
    }

    public override Type GetGeneratorType() {
      return typeof(TextShuffleGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(TextShuffleDesigner);
    }
  }

  class RegexpGeneratorParameters : VariableLengthGeneratorParameters {

    /// <summary>
    /// Default pattern: 1 to 255 letters, digits or underscores.
    /// </summary>
    private const string DefaultExpression = "[A-Za-z0-9_]{1,255}";

    private string m_expression;

    public string Expression {
      get { return m_expression; }
      set {
        if (!string.Equals(m_expression, value, StringComparison.CurrentCulture)) {
          m_expression = value;
          NotifyPropertyChanged();
        }
      }
    }

    public RegexpGeneratorParameters() {
      Expression = DefaultExpression;
    }

    public override Type GetGeneratorType() {
      return typeof(RegexpGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(RegexpDesigner);
    }
  }
  class ConstantGeneratorParameters : GeneratorParameters {

    private string m_value;

    public string Value {
      get { return m_value; }
      set {
        if (!string.Equals(m_value, value, StringComparison.CurrentCulture)) {
          m_value = value;
          NotifyPropertyChanged();
        }
      }
    }

    public ConstantGeneratorParameters() {
      Value = "1";
    }

    public override Type GetGeneratorType() {
      return typeof(ConstantGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(ConstantDesigner);
    }
  }
  
  /// <summary>
  /// Inherits MaxLength from the binary parameters but keeps its own long High and Low and int
  /// Increment, separate from the MinMax layer.
  /// </summary>
  class IdentityGeneratorParameters : BinaryGeneratorParameters {

    private bool m_useGuid;
    private string m_format;
    private long m_high;
    private long m_low;
    private int m_increment;

    public bool UseGuid {
      get { return m_useGuid; }
      set { 
        if (m_useGuid != value) {
          m_useGuid = value;
          NotifyPropertyChanged();
        }
      }
    }

    public string Format {
      get { return m_format; }
      set {
        if (!string.Equals(m_format, value, StringComparison.CurrentCulture)) {
          m_format = value;
          NotifyPropertyChanged();
        }
      }
    }

    public long High {
      get { return m_high; }
      set {
        if (m_high != value) {
          m_high = value;
          NotifyPropertyChanged();
        }
      }
    }

    public long Low {
      get { return m_low; }
      set {
        if (m_low != value) {
          m_low = value;
          NotifyPropertyChanged();
        }
      }
    }

    public int Increment {
      get { return m_increment; }
      set {
        if (m_increment != value) {
          m_increment = value;
          NotifyPropertyChanged();
        }
      }
    }

    public IdentityGeneratorParameters() {
      // Defaults count from 1 up to int.MaxValue (2147483647) in steps of 1; D10 is the standard
      // numeric format that left-pads to ten digits, so 42 becomes 0000000042.
      Low = 1;
      High = int.MaxValue;
      Increment = 1;
      Format = "D10";
    }

    public override Type GetGeneratorType() {
      return typeof(IdentityGenerator);
    }

    public override Type GetDesignerType() {
      return typeof(IdentityDesigner);
    }
  }

  /// <summary>
  /// Keeps the Int32 bounds and sequential settings, adds a format string, and swaps in its own
  /// generator and designer types.
  /// </summary>
  class FormattedInt32GeneratorParameters : Int32GeneratorParameters {

    private const string DefaultFormat = "D10";

    private string m_format;

    public string Format {
      get { return m_format; }
      set {
        if (!string.Equals(m_format, value, StringComparison.CurrentCulture)) {
          m_format = value;
          NotifyPropertyChanged();
        }
      }
    }

    public FormattedInt32GeneratorParameters() {
      Format = DefaultFormat;
    }
    public override Type GetDesignerType() {
      return typeof(FormattedInt32Designer);
    }

    public override Type GetGeneratorType() {
      return typeof(FormattedInt32Generator);
    }
  }

  class FormattedInt64GeneratorParameters : Int64GeneratorParameters {

    /// <summary>
    /// D19 pads to 19 digits, the width of long.MaxValue (9223372036854775807).
    /// </summary>
    private const string DefaultFormat = "D19";

    private string m_format;

    public string Format {
      get { return m_format; }
      set {
        if (!string.Equals(m_format, value, StringComparison.CurrentCulture)) {
          m_format = value;
          NotifyPropertyChanged();
        }
      }
    }

    public FormattedInt64GeneratorParameters() {
      Format = DefaultFormat;
    }
    public override Type GetDesignerType() {
      return typeof(FormattedInt64Designer);
    }

    public override Type GetGeneratorType() {
      return typeof(FormattedInt64Generator);
    }
  }

  /// <summary>
  /// Settings for filling a whole table rather than one column: RowCount defaults to 1000 and
  /// UseMultipleThreads to true.
  /// </summary>
  class TableGeneratorParameters : GeneratorParameters {
    private const int DefaultRowCount = 1000;

    public TableGeneratorParameters() {
      RowCount = DefaultRowCount;
      UseMultipleThreads = true;
    }

    /// <summary>
    /// These auto-properties raise no PropertyChanged, unlike the other parameter setters.
    /// </summary>
    public int RowCount { get; set; }

    public string Destination { get; set; }

    public bool DeleteExistingData { get; set; }

    public bool UseMultipleThreads { get; set; }

    public override Type GetGeneratorType() {
      // No generator type is tied to table parameters; callers must handle the null.
      return null;
    }

    public override Type GetDesignerType() {
      return typeof(TableDesigner);
    }
  }
}
