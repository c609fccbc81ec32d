using System;
using Beltara.Scope;

namespace Zalrotor.RF.Lancer.DigitizerSource.BeltaraScope {
    /// <summary>
    /// The oscilloscope's digitizer: ScopeAcqControl controls it, Datastore delivers its records.
    /// Supported only when the scope's data interface can be initialized.
    /// </summary>
    public class ScopeDigitizerFactory : IDigitizerFactory {
        public bool IsSupported {
            get {
                try {
                    DataStore.InitializeDDI();
                    return true;
                }
                catch (Exception) {
                    return false;
                }
            }
        }

        public string DigitizerName { get { return "scope"; } }

        public ITimeData CreateDataObject() {
            return new Datastore();
        }

        public IAcqControl CreateControlObject() {
            return new ScopeAcqControl();
        }

        public void Dispose() {
        }
    }
}
