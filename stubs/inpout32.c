/* Stand-in for inpout32.dll, the parallel port driver that PowerControlService's PortAccess
   calls: Out32 latches the value on the 8 data pins of the port at that address, as the port
   would, and records the write in $STUBS_LOG_DIR/inpout32.log ("port 888 outputs 00000100"). */
#include "stublog.h"

static unsigned char data_pins[0x10000];

void Out32(int address, int value)
{
    data_pins[address & 0xFFFF] = (unsigned char)value;
    stub_record("inpout32.log", "port", address, data_pins[address & 0xFFFF]);
}
