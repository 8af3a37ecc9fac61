/*
 * Names the characteristic operation in progress, with None for no operation; the others cover
 * notifications, sampling time, firmware, reset, battery, device name, priority values and bulk
 * data transfer.
 */
namespace Assets.Model
{
    public enum CharacteristicType
    {
        None,
        IsStartingNotifications,
        IsSendingSamplingTime,
        IsReadingFirmwareVersion,
        IsResettingXdk,
        IsUseBuiltInSensorFusion,
        IsReadingBatteryStatus,
        IsChangeDeviceName,
        IsReadingHighPriorityValues,
        IsReadinglowPriorityValues,
        IsReadingSystemId,
        IsReadingModeSelection,
        IsReadingGenericCommands,

        // Long
        IsReadingSteConfigParameters,
        IsReadingSteResults,
        IsStartBulkDataTransfer,
        IsReadingBulkData,
        IsReadingBulDataTransferStatus
    }
}
