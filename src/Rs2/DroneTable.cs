/*
 * Describes drone rows: DroneTemplate exposes each column of a drone row as a typed property,
 * casting stored numbers to the matching enums, and DroneTable indexes the templates by drone
 * code. Three columns hold a pair of values for the normal and transformed forms. The constructor
 * parses each pair once into fields, and rotationZAngle, spawnHeight and spawnDistance pick one
 * value by their isTransformed flag.
 */
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DroneTemplate : BaseDataTemplate<Schemas.drone_t>
	{
		/// <summary>
		/// The angle, height and distance columns are "normal/transformed"; a single value serves
		/// both forms.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneTemplate(Schemas.drone_t entry)
			: base(entry)
		{
			// These fields must be filled here because the matching accessors read only the parsed
			// fields, never entry.
			readPair(entry.rotation_z_angle, out normalZAngle, out transformedZAngle);
			readPair(entry.spawn_height, out normalHeight, out transformedHeight);
			readPair(entry.spawn_distance, out normalDistance, out transformedDistance);
			checkInvariant();
		}

		/// <summary>
		/// Splits on '/' and takes the first part as normal and the last as transformed: "12.5/20"
		/// gives 12.5 and 20, "30" gives 30 for both, and "1/2/3" gives 1 and 3. A null or empty
		/// value leaves both at 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void readPair(string value, out float normal, out float transformed)
		{
			normal = 0f;
			transformed = 0f;
			if (string.IsNullOrEmpty(value))
				return;

			var values = value.Split('/');
			// The invariant culture makes '.' the decimal point whatever the machine locale is. A
			// non-numeric part throws FormatException, which propagates out of the constructor and
			// stops the table load.
			normal = System.Convert.ToSingle(values[0], System.Globalization.CultureInfo.InvariantCulture);
			transformed = System.Convert.ToSingle(values[values.Length - 1], System.Globalization.CultureInfo.InvariantCulture);
		}

		public DataCode.Value droneCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ( DataCode.Value )entry.drone_code;
			}
		}

		public int droneIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Derived from the code on every call through DroneCode.getIndex; nothing is
				// cached.
				return DroneCode.getIndex(droneCode);
			}
		}

		public DataCode.Value npcCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ( DataCode.Value )entry.npc_code;
			}
		}

		public DroneType droneType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneType)entry.drone_type;
			}
		}

		public DroneLoopType droneLoopType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneLoopType)entry.drone_loop_type;
			}
		}

		public DroneDirection droneDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneDirection)entry.drone_direction;
			}
		}

		public DroneLootatType droneLookatType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneLootatType)entry.drone_lookat_type;
			}
		}

		public float duration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reads the schema column as it is spelled, duaration.
				return entry.duaration;
			}
		}
		
		public float spawnDelay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.spawn_delay;
			}
		}
		
		public int maxCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.max_count;
			}
		}
		
		public DroneWaitingType waitingType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneWaitingType)entry.waiting_type;
			}
		}
		
		public bool fixedInOrbit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only the ORBIT value counts; any other stored number means not fixed.
				if (entry.fixed_in_orbit == (sbyte) FixedInOrbit.ORBIT)
				{
					return true;
				}
				return false;
			}
		}
		
		public float rushSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.rush_speed;
			}
		}
		
		public float rotationSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.rotation_speed;
			}
		}

		public DroneDirectionOrder rotationDirOrder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneDirectionOrder)entry.rotation_direction_order;
			}
		}

		private float normalZAngle;
		private float transformedZAngle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float rotationZAngle(bool isTransformed)
		{
			// The flag picks which half of the rotation_z_angle pair parsed in the constructor is
			// returned.
			if (isTransformed)
			{
				return transformedZAngle;
			}
			return normalZAngle;
		}
		
		public DroneDirectionOrder rotationZAngleOrder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (DroneDirectionOrder)entry.rotation_z_angle_order;
			}
		}
		
		public float connectionStrength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.connection_strength;
			}
		}

		private float normalHeight;
		private float transformedHeight;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float spawnHeight(bool isTransformed)
		{
			if (isTransformed)
			{
				return transformedHeight;
			}

			return normalHeight;
		}

		public float spawnRotation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.spawn_rotation;
			}
		}

		private float normalDistance;
		private float transformedDistance;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float spawnDistance(bool isTransformed)
		{
			if (isTransformed)
			{
				return transformedDistance;
			}
			return normalDistance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void checkInvariant()
		{
		}
	}

	[SkipAttribute()]
	public class DroneTable : DataTableByDataCode<DroneTable, DroneTemplate>
	{
		public DroneTable(Schemas.drone_table table)
			: base(table.drone_template?.Length ?? 0)
		{
			if (table.drone_template == null)
				return;

			foreach (var entry in table.drone_template)
			{
				// Each row's pair columns are parsed here at load, and a duplicate drone code
				// makes add throw, ending the load.
				add(entry.drone_code, new DroneTemplate(entry));
			}
		}
	}
}
