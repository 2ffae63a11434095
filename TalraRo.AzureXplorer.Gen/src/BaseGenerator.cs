/*
 * Base for value generators: Initialize stores the parameters and calls Reset, which seeds Random;
 * subclasses implement IsValid, setting Error when it fails, and Next, which returns one value per
 * call.
 */
using System;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen {
    public abstract class BaseGenerator {

        protected Random Random { get; set; }
        public GeneratorParameters Parameters { get; private set; }
        public string Error { get; protected set; }

        public virtual void Initialize(GeneratorParameters @params) {
            if (@params == null) {
                throw new ArgumentException("params");
            }
            Parameters = @params;
            Reset();
        }

        public virtual void Reset() {
            // A nonzero Seed makes the generated values repeat from run to run.
            Random = Parameters.Seed != 0 ? new Random(Parameters.Seed) : new Random();
        }

        public abstract bool IsValid();

        public abstract object Next();
    }
}
