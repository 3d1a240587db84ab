/*
 * Holds one camera's description as a mutable record: identity strings, bus and driver enums,
 * version numbers, and network settings, plus a configuration-ROM object. Every property is a
 * direct get/set pair over its own private field, with no validation, conversion or cross-checks.
 * Any combination of values can be stored, and nothing is computed from other fields. Unassigned
 * strings and network-address references stay null, and numeric and enum fields stay zero, so
 * readers must handle those defaults. The one member that is not a property, configROM, is created
 * with the instance.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace FlyCapture2Managed
{
   public class CameraInfo
   {
      /// <summary>
      /// Numeric fields start at zero until set, and no member checks that a value is nonzero or
      /// within a range.
      /// </summary>
      private UInt32 m_serialNumber;
      private InterfaceType m_interfaceType;
      private DriverType m_driverType;
      private bool m_isColorCamera;
      /// <summary>
      /// The string fields start as null rather than empty, so code that formats or compares them
      /// on a fresh instance without a null check can throw.
      /// </summary>
      private String m_modelName;
      private String m_vendorName;
      private String m_sensorInfo;
      private String m_sensorResolution;
      private String m_driverName;
      private String m_firmwareVersion;
      private String m_firmwareBuildTime;
      /// <summary>
      /// Both bus-speed fields are stored side by side and set independently; nothing here keeps
      /// them consistent with each other or with interfaceType.
      /// </summary>
      private BusSpeed m_maximumBusSpeed;
      private PCIeBusSpeed m_pcieBusSpeed;
      private BayerTileFormat m_bayerTileFormat;
      private UInt16 m_busNumber;
      private UInt16 m_nodeNumber;
      /// <summary>
      /// Version numbers are kept as raw UInt32 values; gigEMajorVersion and gigEMinorVersion hold
      /// the two parts separately, so version 2.1 would be stored as 2 and 1.
      /// </summary>
      private UInt32 m_iidcVersion;
      private UInt32 m_gigEMajorVersion;
      private UInt32 m_gigEMinorVersion;
      private String m_userDefinedName;
      private String m_xmlURL1;
      private String m_xmlURL2;
      /// <summary>
      /// The MAC address and the three IP fields use the framework's System.Net types, whereas
      /// ccpStatus, applicationIPAddress and applicationPort stay raw UInt32 values that this class
      /// never converts.
      /// </summary>
      private PhysicalAddress m_macAddress;
      private IPAddress m_ipAddress;
      private IPAddress m_subnetMask;
      private IPAddress m_defaultGateway;
      private UInt32 m_ccpStatus;
      private UInt32 m_applicationIPAddress;
      private UInt32 m_applicationPort;

      public UInt32 serialNumber
      {
         get { return m_serialNumber; }
         set { m_serialNumber = value; }
      }

      public InterfaceType interfaceType
      {
         get { return m_interfaceType; }
         set { m_interfaceType = value; }
      }

      public DriverType driverType
      {
         get { return m_driverType; }
         set { m_driverType = value; }
      }

      public bool isColorCamera
      {
         get { return m_isColorCamera; }
         set { m_isColorCamera = value; }
      }

      public String modelName
      {
         get { return m_modelName; }
         set { m_modelName = value; }
      }

      public String vendorName
      {
         get { return m_vendorName; }
         set { m_vendorName = value; }
      }

      public String sensorInfo
      {
         get { return m_sensorInfo; }
         set { m_sensorInfo = value; }
      }

      public String sensorResolution
      {
         get { return m_sensorResolution; }
         set { m_sensorResolution = value; }
      }

      public String driverName
      {
         get { return m_driverName; }
         set { m_driverName = value; }
      }

      public String firmwareVersion
      {
         get { return m_firmwareVersion; }
         set { m_firmwareVersion = value; }
      }

      public String firmwareBuildTime
      {
         get { return m_firmwareBuildTime; }
         set { m_firmwareBuildTime = value; }
      }

      public BusSpeed maximumBusSpeed
      {
         get { return m_maximumBusSpeed; }
         set { m_maximumBusSpeed = value; }
      }

      public PCIeBusSpeed pcieBusSpeed
      {
         get { return m_pcieBusSpeed; }
         set { m_pcieBusSpeed = value; }
      }

      public BayerTileFormat bayerTileFormat
      {
         get { return m_bayerTileFormat; }
         set { m_bayerTileFormat = value; }
      }

      public UInt16 busNumber
      {
         get { return m_busNumber; }
         set { m_busNumber = value; }
      }

      public UInt16 nodeNumber
      {
         get { return m_nodeNumber; }
         set { m_nodeNumber = value; }
      }

      public UInt32 iidcVersion
      {
         get { return m_iidcVersion; }
         set { m_iidcVersion = value; }
      }

      public UInt32 gigEMajorVersion
      {
         get { return m_gigEMajorVersion; }
         set { m_gigEMajorVersion = value; }
      }

      public UInt32 gigEMinorVersion
      {
         get { return m_gigEMinorVersion; }
         set { m_gigEMinorVersion = value; }
      }

      public String userDefinedName
      {
         get { return m_userDefinedName; }
         set { m_userDefinedName = value; }
      }

      public String xmlURL1
      {
         get { return m_xmlURL1; }
         set { m_xmlURL1 = value; }
      }

      public String xmlURL2
      {
         get { return m_xmlURL2; }
         set { m_xmlURL2 = value; }
      }

      public PhysicalAddress macAddress
      {
         get { return m_macAddress; }
         set { m_macAddress = value; }
      }

      public IPAddress ipAddress
      {
         get { return m_ipAddress; }
         set { m_ipAddress = value; }
      }

      public IPAddress subnetMask
      {
         get { return m_subnetMask; }
         set { m_subnetMask = value; }
      }

      public IPAddress defaultGateway
      {
         get { return m_defaultGateway; }
         set { m_defaultGateway = value; }
      }

      public UInt32 ccpStatus
      {
         get { return m_ccpStatus; }
         set { m_ccpStatus = value; }
      }

      public UInt32 applicationIPAddress
      {
         get { return m_applicationIPAddress; }
         set { m_applicationIPAddress = value; }
      }

      public UInt32 applicationPort
      {
         get { return m_applicationPort; }
         set { m_applicationPort = value; }
      }

      /// <summary>
      /// readonly fixes only the reference. Each CameraInfo gets its own ConfigROM at construction,
      /// which cannot be replaced, but its contents can still be changed through this field.
      /// Because it is created eagerly, configROM is never null, unlike the other reference
      /// members.
      /// </summary>
      public readonly ConfigROM configROM = new ConfigROM();
   }
}
