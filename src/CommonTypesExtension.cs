/// <summary>
/// Reads or writes an Rs2.EntityInfo on an sne.ByteStream, with stream.isInput() choosing the
/// direction separately for each field.
/// </summary>
public static class CommonTypesExtension {

    /// <summary>
    /// Field order is entityId as a UInt32, then entityType as a byte; reading and writing must
    /// keep the same order or the fields land in each other's bytes.
    /// </summary>
    public static Rs2.EntityInfo serialize(this Rs2.EntityInfo value, sne.ByteStream stream) {

        if (stream.isInput()) {

            var inStream = stream as sne.InputStream;
            value.entityId = inStream.readUInt32();

        }
        else {

            var outStream = stream as sne.OutputStream;
            outStream.write(value.entityId);

        }

        if (stream.isInput()) {

            var inStream = stream as sne.InputStream;
            value.entityType = inStream.readByte();

        }
        else {

            var outStream = stream as sne.OutputStream;
            outStream.write(value.entityType);

        }

        return value;
    }

}
