using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Renrerio.ClassLibrary.SLVerifyDevice.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager temp = new ResourceManager("Renrerio.ClassLibrary.SLVerifyDevice.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}

				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string SLV_001_01_USB_Buffer_Data_May_Mot_Be_Accurate
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Buffer_Data_May_Mot_Be_Accurate", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Buffer_Is_Null_Read
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Buffer_Is_Null_Read", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Buffer_Is_Null_Write
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Buffer_Is_Null_Write", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Cannot_Be_StopBitsNone
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Cannot_Be_StopBitsNone", resourceCulture); }
		}

		internal static string SLV_001_01_USB_CRC_Validation_Error
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_CRC_Validation_Error", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Device_IO_Operation_Failed
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Device_IO_Operation_Failed", resourceCulture); }
		}

		internal static string SLV_001_01_USB_DPNCheck_Device_Is_Currently_Busy
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_DPNCheck_Device_Is_Currently_Busy", resourceCulture); }
		}

		internal static string SLV_001_01_USB_DPNCheck_Device_Is_Not_Connected
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_DPNCheck_Device_Is_Not_Connected", resourceCulture); }
		}

		internal static string SLV_001_01_USB_DPNCheck_Device_Not_Found
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_DPNCheck_Device_Not_Found", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Error_Occurred_Trying_To_Signal
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Error_Occurred_Trying_To_Signal", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Failed
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Failed", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Failed_To_Go_Into_Boot_Loader
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Failed_To_Go_Into_Boot_Loader", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Failed_To_Go_Into_Transfer_Mode
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Failed_To_Go_Into_Transfer_Mode", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Failed_To_Initialize_Device_Memory
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Failed_To_Initialize_Device_Memory", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Failed_To_Load_The_Firmware
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Failed_To_Load_The_Firmware", resourceCulture); }
		}

		internal static string SLV_001_01_USB_File_Error
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_File_Error", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Firmware_Update_To_The_Device
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Firmware_Update_To_The_Device", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Function_Not_Supported
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Function_Not_Supported", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Global_Data_Error
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Global_Data_Error", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Group_Size_Must_Be_Greater
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Group_Size_Must_Be_Greater", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Invalid_Access_Type
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Invalid_Access_Type", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Invalid_Handle
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Invalid_Handle", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Invalid_Parameter
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Invalid_Parameter", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Multi
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Multi", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Multi_Title
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Multi_Title", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Must_Be_Connected
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Must_Be_Connected", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Specified_Command_Failed
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Specified_Command_Failed", resourceCulture); }
		}

		internal static string SLV_001_01_USB_There_Are_Multiple_DPNCheck_Devices
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_There_Are_Multiple_DPNCheck_Devices", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Trying_To_Signal_She_Device
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Trying_To_Signal_She_Device", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Get_PID_Information
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Get_PID_Information", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Get_Serial_Number_From_Device
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Get_Serial_Number_From_Device", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Get_VID_Information
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Get_VID_Information", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Open_DPNCheck_Device
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Open_DPNCheck_Device", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Boot_Loader_Mode
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Boot_Loader_Mode", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Check_State
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Check_State", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Checksum_Values
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Checksum_Values", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Data_Is_Validated
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Data_Is_Validated", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_For_FW_Update
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_For_FW_Update", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Load_New_Firmware
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Load_New_Firmware", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Return_Serial_Number
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Return_Serial_Number", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Transfer_Of__Data
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Transfer_Of _Data", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unable_To_Write_Transfer_Of_Data_Invalid_crc
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unable_To_Write_Transfer_Of_Data_Invalid_crc", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Unknown_Error
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Unknown_Error", resourceCulture); }
		}

		internal static string SLV_001_01_USB_Verify_DPNCheck_Device
		{
			get { return ResourceManager.GetString("SLV_001_01_USB_Verify_DPNCheck_Device", resourceCulture); }
		}
	}
}
