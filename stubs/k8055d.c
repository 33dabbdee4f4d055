/* Stand-in for k8055d.dll, the library of the Velleman K8055 USB card that PowerControlService's
   K8055Access calls: OpenDevice opens card 0 to 3 and answers its number (-1 for another),
   WriteAllDigital sets the 8 digital outputs of the open card and records the write in
   $STUBS_LOG_DIR/k8055d.log ("card 0 outputs 00000100"), CloseDevice closes the card. */
#include "stublog.h"

static int open_card = -1;
static unsigned char digital_outputs[4];

int OpenDevice(int card)
{
    if (card < 0 || card > 3)
        return -1;
    open_card = card;
    return card;
}

void WriteAllDigital(int data)
{
    if (open_card < 0)
        return;
    digital_outputs[open_card] = (unsigned char)data;
    stub_record("k8055d.log", "card", open_card, digital_outputs[open_card]);
}

void CloseDevice(void)
{
    open_card = -1;
}
