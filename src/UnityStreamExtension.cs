/*
 * Adds serialize extension methods that read or write Vector2, Vector3 and Quaternion as
 * consecutive single floats. Whether it reads or writes depends on the stream's isInput.
 */
using UnityEngine;
using sne;

public static class UnityStreamExtension {
  public static Vector2 serialize(this Vector2 value, ByteStream stream) { 
    // When reading, the method fills value and returns it. Because value is a struct copy, callers
    // must use the return value.
    if (stream.isInput()) {
      var input_stream = stream as InputStream; 
      value.x = input_stream.readSingle();
      value.y = input_stream.readSingle();
    } else {
      var output_stream = stream as OutputStream;
      output_stream.write(value.x);
      output_stream.write(value.y);
    }
    return value;
  }

  public static Vector3 serialize(this Vector3 value, ByteStream stream) { 
    if (stream.isInput()) {
      var input_stream = stream as InputStream; 
      value.x = input_stream.readSingle();
      value.y = input_stream.readSingle();
      value.z = input_stream.readSingle();
    } else {
      // When writing, the components are written and value is returned unchanged.
      var output_stream = stream as OutputStream;
      output_stream.write(value.x);
      output_stream.write(value.y);
      output_stream.write(value.z);
    }
    return value;
  }

  public static Quaternion serialize(this Quaternion value, ByteStream stream) {  
    if (stream.isInput()) {
      var input_stream = stream as InputStream; 
      // Reader and writer use the same x, y, z, w order, so both sides must keep it.
      value.x = input_stream.readSingle();
      value.y = input_stream.readSingle();
      value.z = input_stream.readSingle();
      value.w = input_stream.readSingle();
    } else {
      var output_stream = stream as OutputStream;
      output_stream.write(value.x);
      output_stream.write(value.y);
      output_stream.write(value.z);
      output_stream.write(value.w);
    }
    return value;
  }
}
