/* Stand-in for XInput (xinput1_4.dll), Windows' gamepad API, whose device can't be had here. Built as libxinput1_4.so
   beside ControllerSetup.exe, where Mono finds it for xinput1_4.dll. XInputGetState reads the pad from one line
   "buttons lt rt lx ly rx ry" (buttons in hex, the rest decimal) in the file that the variable XINPUT_PAD names. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { unsigned short buttons; unsigned char lt, rt; short lx, ly, rx, ry; } Pad;
typedef struct { unsigned int packet; Pad pad; } State;
static State last;

int XInputGetState(unsigned int index, State *state)
{
    const char *name = getenv("XINPUT_PAD");
    FILE *file = index == 0 && name ? fopen(name, "r") : NULL;
    unsigned int buttons = 0; int lt = 0, rt = 0, lx = 0, ly = 0, rx = 0, ry = 0; Pad pad;
    if (!file) return 1167; /* ERROR_DEVICE_NOT_CONNECTED */
    fscanf(file, "%x %d %d %d %d %d %d", &buttons, &lt, &rt, &lx, &ly, &rx, &ry);
    fclose(file);
    memset(&pad, 0, sizeof pad);
    pad.buttons = buttons; pad.lt = lt; pad.rt = rt; pad.lx = lx; pad.ly = ly; pad.rx = rx; pad.ry = ry;
    /* The packet number moves on only when the pad differs from its last read. */
    if (memcmp(&pad, &last.pad, sizeof pad) != 0) { last.pad = pad; last.packet++; }
    *state = last;
    return 0;
}
