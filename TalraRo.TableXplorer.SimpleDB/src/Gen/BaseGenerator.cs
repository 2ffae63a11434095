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
            // Reset recreates the random source, so each initialization starts a new time-seeded
            // sequence.
            this.Reset();
        }

        public abstract bool IsValid();

        public abstract string Next();

        public virtual void Reset()
        {
            this.Random = new Random();
        }
    }
}
