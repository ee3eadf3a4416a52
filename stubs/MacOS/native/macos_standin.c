/* Stand-in for the macOS API: the native entry points the code P/Invokes (libobjc, Foundation, ServiceManagement), forwarding to the managed stand-in. */
#include <stdint.h>

typedef intptr_t (*msg_send_fn)(intptr_t self, intptr_t sel, intptr_t a1, intptr_t a2, unsigned char a3, int to_super);
typedef int (*login_item_fn)(intptr_t identifier, int enabled);
typedef void (*log_fn)(intptr_t format, const char *arg);

static msg_send_fn managed_msg_send;
static login_item_fn managed_login_item;
static log_fn managed_log;

/* Called once by the managed side after loading this library. */
void standin_set_callbacks(msg_send_fn msg_send, login_item_fn login_item, log_fn log)
{
    managed_msg_send = msg_send;
    managed_login_item = login_item;
    managed_log = log;
}

struct objc_super {
    intptr_t receiver;
    intptr_t super_class;
};

/* The bindings call these with at most three arguments after the selector; unused ones are ignored by the receiver. */
intptr_t objc_msgSend(intptr_t self, intptr_t sel, intptr_t a1, intptr_t a2, unsigned char a3)
{
    if (!managed_msg_send || !self)
        return 0;
    return managed_msg_send(self, sel, a1, a2, a3, 0);
}

intptr_t objc_msgSendSuper(struct objc_super *super, intptr_t sel, intptr_t a1, intptr_t a2, unsigned char a3)
{
    if (!managed_msg_send || !super)
        return 0;
    return managed_msg_send(super->receiver, sel, a1, a2, a3, 1);
}

int SMLoginItemSetEnabled(intptr_t identifier, int enabled)
{
    if (!managed_login_item)
        return 0;
    return managed_login_item(identifier, enabled);
}

void NSLog(intptr_t format, const char *arg)
{
    if (managed_log)
        managed_log(format, arg);
}
