using System;


namespace TalraRo.TableXplorer.Azure.Gen {
    /// <summary>
    /// Initialize must be called before IsValid or Next, since both read Parameters.
    /// </summary>
    internal abstract class BaseGenerator {
        protected Random Random { get; set; }
        public GeneratorParameters Parameters { get; private set; }

        public string Error { get;
           protected set;
        }

        public virtual void Initialize(GeneratorParameters @params) {
            if (@params == null)
                throw new ArgumentException("params");

            Parameters = @params;
            Reset();
        }

        public virtual void Reset() {
            // Each reset creates a new Random from Seed, or seeded from the clock while Seed is 0.
            Random = Parameters.Seed != 0 ? new Random(Parameters.Seed) : new Random();
        }

        public abstract bool IsValid();

        public abstract object Next();
    }
}
