/*
 * Wraps one AFDXPort for data binding: every property reads and writes the port's fields directly
 * and raises a change notification only when the new value differs. The display name is built from
 * the message name, the virtual link's id and the source UDP port, so the setters for those inputs
 * also notify DisPlayName. The port must be supplied with its msg and aFDXVirtualLink set, because
 * the getters dereference them without checks.
 */
using SelviRa.Core.ViewModels;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using Prism.Mvvm;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelviRa.AFDXControllerComponents.ViewModels
{
    class AFDXPortViewModel : BindableBase
    {
        public AFDXPort afdxPort { get; set; }
        public AFDXVirtualLink afdxLink;
        /// <summary>
        /// Edits made through this view model change the given AFDXPort instance itself.
        /// </summary>
        public AFDXPortViewModel(AFDXPort port)
        {
            this.afdxPort = port;
        }
        public int PortId
        {
            get
            {
                return this.afdxPort.portId;
            }
            set
            {
                if (value != this.afdxPort.portId)
                {
                    this.afdxPort.portId = value;
                    RaisePropertyChanged("PortId");
                }
            }
        }
        public int SamplingFreq
        {
            get
            {
                return this.afdxPort.samplingFreq;
            }
            set
            {
                if (value != this.afdxPort.samplingFreq)
                {
                    this.afdxPort.samplingFreq = value;
                    RaisePropertyChanged("SamplingFreq");
                }
            }
        }
        /// <summary>
        /// DisPlayName takes its id from VirtualLink.vlId, not from this field, so the two must
        /// agree for the shown name to match this value.
        /// </summary>
        public int VlId
        {
            get
            {
                return this.afdxPort.vlId;
            }
            set
            {
                if (value != this.afdxPort.vlId)
                {
                    this.afdxPort.vlId = value;
                    RaisePropertyChanged("VlId");
                    RaisePropertyChanged("DisPlayName");
                }
            }
        }
        public int SubVlId
        {
            get
            {
                return this.afdxPort.subVlId;
            }
            set
            {
                if (value != this.afdxPort.subVlId)
                {
                    this.afdxPort.subVlId = value;
                    RaisePropertyChanged("SubVlId");
                }
            }
        }

        /// <summary>
        /// The source port is part of the display name, hence the second notification.
        /// </summary>
        public int SrcUdpPort
        {
            get
            {
                return this.afdxPort.srcUdpPort;
            }
            set
            {
                if (value != this.afdxPort.srcUdpPort)
                {
                    this.afdxPort.srcUdpPort = value;
                    RaisePropertyChanged("SrcUdpPort");
                    RaisePropertyChanged("DisPlayName");
                }
            }
        }
        public int DstUdpPort
        {
            get
            {
                return this.afdxPort.dstUdpPort;
            }
            set
            {
                if (value != this.afdxPort.dstUdpPort)
                {
                    this.afdxPort.dstUdpPort = value;
                    RaisePropertyChanged("DstUdpPort");
                }
            }
        }
        /// <summary>
        /// String != compares contents, so reassigning equal text raises nothing.
        /// </summary>
        public string DstIp
        {
            get
            {
                return this.afdxPort.dstIp;
            }
            set
            {
                if (value != this.afdxPort.dstIp)
                {
                    this.afdxPort.dstIp = value;
                    RaisePropertyChanged("DstIp");
                }
            }
        }

        public string SrcIp
        {
            get
            {
                return this.afdxPort.srcIp;
            }
            set
            {
                if (value != this.afdxPort.srcIp)
                {
                    this.afdxPort.srcIp = value;
                    RaisePropertyChanged("SrcIp");
                }
            }
        }

        public AFDXPortType Type
        {
            get
            {
                return this.afdxPort.type;
            }
            set
            {
                if (value != this.afdxPort.type)
                {
                    this.afdxPort.type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }
        /// <summary>
        /// Renames the port's message object in place; the name also feeds DisPlayName.
        /// </summary>
        public String MsgName
        {
            get
            {
                return this.afdxPort.msg.Name;
            }
            set
            {
                if (value != this.afdxPort.msg.Name)
                {
                    this.afdxPort.msg.Name = value;
                    RaisePropertyChanged("MsgName");
                    RaisePropertyChanged("DisPlayName");
                }
            }
        }
        /// <summary>
        /// TextChanged handler that copies the virtual link's id into the port's vlId and refreshes
        /// DisPlayName. Edits made to the link's id elsewhere reach this port's display only
        /// through this call.
        /// </summary>
        public void VlIdTextChanged(object sender, TextChangedEventArgs e)
        {
            this.afdxPort.vlId = VirtualLink.vlId;
            RaisePropertyChanged("DisPlayName");
        }
        /// <summary>
        /// Example: MsgName "Msg1", VlId 10 and SrcUdpPort 5000 give "Msg1(VL:10-5000)".
        /// </summary>
        private string getMsgName(string MsgName, int VlId, int SrcUdpPort)
        {
            return MsgName + "(" + string.Format("VL:{0}-{1}", VlId, SrcUdpPort) + ")";
        }
        public String DisPlayName
        {
            get
            {
                return getMsgName(MsgName, VirtualLink.vlId, SrcUdpPort);
            }
            // The assigned value is ignored; setting the property only asks bindings to re-read
            // the computed name.
            set
            {

                RaisePropertyChanged("DisPlayName");
            }
        }
        private MsgDataInfoViewModel _MsgStruct;
        /// <summary>
        /// Created on first read around the port's msg, with this view model passed as owner, and
        /// then cached. Assigning a new one also stores its MsgDataInfo back into the port, so the
        /// port holds that view model's message data.
        /// </summary>
        public MsgDataInfoViewModel MsgStruct
        {
            get
            {
                if (_MsgStruct == null)
                {
                    _MsgStruct = new MsgDataInfoViewModel(afdxPort.msg,this);
                }
                return _MsgStruct;
            }
            set
            {
                if (_MsgStruct != value)
                {
                    _MsgStruct = value;
                    this.afdxPort.msg = _MsgStruct.MsgDataInfo;
                    RaisePropertyChanged("MsgStruct");
                }
            }
        }

        /// <summary>
        /// Replacing the link object raises no DisPlayName notification, so a shown name keeps the
        /// old id until something else refreshes it.
        /// </summary>
        public AFDXVirtualLink VirtualLink
        {
            get
            {
                return this.afdxPort.aFDXVirtualLink;
            }
            set
            {
                if (value != this.afdxPort.aFDXVirtualLink)
                {
                    this.afdxPort.aFDXVirtualLink = value;
                    RaisePropertyChanged("VirtualLink");
                }
            }
        }

    }
}
