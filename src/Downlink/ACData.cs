// One downlink antenna carrier (AxC): its waveform and where and how it is played.
using System;
using Agilent.BasebandStudio.N5103.FrameBuilder;

namespace Agilent.BasebandStudio.N5103.Downlink
{
	/// <summary>
	/// The settings of one antenna carrier, a row of the downlink table. The setters refuse a
	/// bad value with an ArgumentOutOfRangeException and keep the old one.
	/// </summary>
	public class ACData
	{
		/// <summary>The lowest power scaling: below it every 16-bit sample rounds to zero.</summary>
		private const double MinPowerScaling = -90.0;
		/// <summary>The highest power scaling: above it a full-scale waveform clips.</summary>
		private const double MaxPowerScaling = 0.0;

		private DownlinkController _controller;
		private int _carrierID;
		private bool _isEnabled = false;
		private int _wAddress = 1;
		private int _bAddress = 0;
		private double _powerScaling = 0.0;
		private AlignOption _alignOption = AlignOption.Left;
		private Waveform _waveformData = null;

		internal ACData(DownlinkController controller, int carrierID)
		{
			_controller = controller;
			_carrierID = carrierID;
		}

		/// <summary>
		/// The AxC number, 0 to FrameBuilder.MAX_NUM_CARRIERS - 1.
		/// </summary>
		public int CarrierID
		{
			get { return _carrierID; }
		}

		/// <summary>
		/// True when the carrier is played.
		/// </summary>
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if(_isEnabled != value)
				{
					_isEnabled = value;
					_controller.CarrierChanged();
				}
			}
		}

		/// <summary>
		/// The word of the basic frame where the AxC container starts, 1 to 15. With packed
		/// framing it follows from the AxC number and cannot be set.
		/// </summary>
		public int WAddress
		{
			get { return _wAddress; }
			set
			{
				if(_wAddress == value)
				{
					return;
				}
				CheckFlexible("WAddress", value);
				if(value < 1 || value > FrameBuilder.FrameBuilder.WORDS_PER_BASIC_FRAME - 1)
				{
					throw new ArgumentOutOfRangeException("WAddress", value, "The word address must be 1 to 15.");
				}
				_wAddress = value;
				_controller.CarrierChanged();
			}
		}

		/// <summary>
		/// The bit of the word where the AxC container starts: even, and below the word length of
		/// the line rate. With packed framing it follows from the AxC number and cannot be set.
		/// </summary>
		public int BAddress
		{
			get { return _bAddress; }
			set
			{
				if(_bAddress == value)
				{
					return;
				}
				CheckFlexible("BAddress", value);
				int wordLength = _controller.WordLength;
				if(value < 0 || value >= wordLength || value % 2 != 0)
				{
					throw new ArgumentOutOfRangeException("BAddress", value,
						"The bit address must be an even number from 0 to " + (wordLength - 2) + ".");
				}
				_bAddress = value;
				_controller.CarrierChanged();
			}
		}

		/// <summary>
		/// The gain in dB applied to the samples (after normalisation), -90 to 0.
		/// </summary>
		public double PowerScaling
		{
			get { return _powerScaling; }
			set
			{
				if(!(value >= MinPowerScaling && value <= MaxPowerScaling))
				{
					throw new ArgumentOutOfRangeException("PowerScaling", value,
						"The power scaling must be " + MinPowerScaling + " to " + MaxPowerScaling + " dB.");
				}
				if(_powerScaling != value)
				{
					_powerScaling = value;
					_controller.CarrierChanged();
				}
			}
		}

		/// <summary>
		/// How the 16-bit samples are fitted to the output sample width.
		/// </summary>
		public AlignOption AlignOption
		{
			get { return _alignOption; }
			set
			{
				if(_alignOption != value)
				{
					_alignOption = value;
					_controller.CarrierChanged();
				}
			}
		}

		/// <summary>
		/// The waveform played, or null when none was chosen.
		/// </summary>
		public Waveform WaveformData
		{
			get { return _waveformData; }
			set
			{
				_waveformData = value;
				_controller.CarrierChanged();
			}
		}

		/// <summary>
		/// Sets W and B without the checks, for the packed addresses and imported settings.
		/// </summary>
		internal void SetAddress(int wAddress, int bAddress)
		{
			_wAddress = wAddress;
			_bAddress = bAddress;
		}

		/// <summary>
		/// Sets the settings read back from a settings file.
		/// </summary>
		internal void Load(bool isEnabled, Waveform waveformData, int wAddress, int bAddress, double powerScaling, AlignOption alignOption)
		{
			_isEnabled = isEnabled;
			_waveformData = waveformData;
			_wAddress = wAddress;
			_bAddress = bAddress;
			_powerScaling = powerScaling;
			_alignOption = alignOption;
		}

		private void CheckFlexible(string name, int value)
		{
			if(_controller.FramePacking == FramePackingOption.Packed)
			{
				throw new ArgumentOutOfRangeException(name, value,
					"With packed framing the W and B addresses follow from the AxC number and sample width; choose Flexible position to set them.");
			}
		}
	}
}
