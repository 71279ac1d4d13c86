// Stand-in for the biometric SDK's observable collections (Neurotec.Collections.ObjectModel):
// the lists of faces, objects, results and devices that raise CollectionChanged.
using System.Collections.ObjectModel;

namespace Neurotec.Collections.ObjectModel
{
    public class NCollection<T> : ObservableCollection<T>
    {
    }
}
