/*
 * Wraps one AFDXVirtualLink for data binding, exposing its bag, lmax, vlId, jitter, skew and
 * dstEsNames values. Each setter writes straight into the wrapped link and notifies only on a real
 * change.
 */
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using Prism.Mvvm;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    public class AFDXVirtualLinkViewModel : BindableBase
    {
        public AFDXVirtualLink model;
        /// <summary>
        /// A null link leaves model null, after which every property throws when read or written,
        /// so callers must pass a link.
        /// </summary>
        public AFDXVirtualLinkViewModel(AFDXVirtualLink model)
        {
            if (model != null)
            {
                this.model = model;
            }
        }

        public int BAG
        {
            get
            {
                return this.model.bag;
            }
            set
            {
                if (value != this.model.bag)
                {
                    this.model.bag = value;
                    RaisePropertyChanged("BAG");
                }
            }
        }
        public int Lmax
        {
            get
            {
                return this.model.lmax;
            }
            set
            {
                if (value != this.model.lmax)
                {
                    this.model.lmax = value;
                    RaisePropertyChanged("Lmax");
                }
            }
        }

        /// <summary>
        /// When the same link object is also a port's aFDXVirtualLink, that port view model's
        /// DisPlayName shows the new id only after its VlIdTextChanged handler runs.
        /// </summary>
        public int VlId
        {
            get
            {
                return this.model.vlId;
            }
            set
            {
                if (value != this.model.vlId)
                {
                    this.model.vlId = value;
                    RaisePropertyChanged("DisPlayName");
                    RaisePropertyChanged("VlId");
                }
            }
        }

        /// <summary>
        /// Float values are compared exactly, so even the smallest difference counts as a change
        /// and raises Jitter.
        /// </summary>
        public float Jitter
        {
            get
            {
                return this.model.jitter;
            }
            set
            {
                if (value != this.model.jitter)
                {
                    this.model.jitter = value;
                    RaisePropertyChanged("Jitter");
                }
            }
        }

        public int Skew
        {
            get
            {
                return this.model.skew;
            }
            set
            {
                if (value != this.model.skew)
                {
                    this.model.skew = value;
                    RaisePropertyChanged("Skew");
                }
            }
        }

        /// <summary>
        /// Destination names are held as one string, and any changed string, even one differing
        /// only in case, raises DstEsNames.
        /// </summary>
        public string DstEsNames
        {
            get
            {
                return this.model.dstEsNames; 
            }
            set
            {
                if (value != this.model.dstEsNames)
                {
                    this.model.dstEsNames = value;
                    RaisePropertyChanged("DstEsNames");
                }
            }
        }
    }
}
