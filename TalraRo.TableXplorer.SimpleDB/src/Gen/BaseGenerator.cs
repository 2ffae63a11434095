namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using System;

    /// <summary>
    /// Base for random value generators; Initialize must be called before Next.
    /// </summary>
    internal abstract class BaseGenerator
    {
        protected Random Random { get; set; }

        public GeneratorParameters Parameters { get; private set; }

        public string Error { get; protected set; }

        public virtual void Initialize(GeneratorParameters @params)
        {
            if (@params == null)
            {
                // Generator parameters cannot be null
                throw new ArgumentException("params");
            }

            this.Parameters = @params;
            // Reset recreates the random source, so each initialization starts Seed's sequence over,
            // or a new time-seeded one while Seed is 0.
            this.Reset();
        }

        public abstract bool IsValid();

        public abstract string Next();

        public virtual void Reset()
        {
            this.Random = this.Parameters.Seed != 0 ? new Random(this.Parameters.Seed) : new Random();
        }
    }
}
