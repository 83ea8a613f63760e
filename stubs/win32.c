/*
 * Stand-in for the Windows system libraries (KERNEL32, WS2_32, WINMM) and the C and C++ runtime
 * (MSVCRT) that Module1 imports, for Linux under Mono. SystemsNetworking.dll.config maps those
 * names to this libwin32.so. It defines only the functions that the code calls and Linux lacks;
 * socket, bind, recvfrom and the byte-order functions come from libc, its dependency.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <sys/mman.h>

/* Module1 keeps pointers in 32-bit ints, so the memory of new lies below 2 GiB. */
#define HEAP_BASE 0x10000000u
#define HEAP_TOP 0x80000000u
#define HEADER 16

static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static uintptr_t heap_next = HEAP_BASE;

/* operator new: pages mapped at rising low addresses, wrapping round; the length is kept in a header. */
void *new(unsigned int size)
{
    size_t length = ((size_t)size + HEADER + 4095) & ~(size_t)4095;
    char *block = NULL;
    pthread_mutex_lock(&heap_lock);
    for (uintptr_t tries = 0; block == NULL && tries < (HEAP_TOP - HEAP_BASE) / 4096; tries++) {
        if (heap_next + length > HEAP_TOP)
            heap_next = HEAP_BASE;
        void *at = (void *)heap_next;
        heap_next += length;
        void *mapped = mmap(at, length, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        if (mapped == at)
            block = mapped;
        else if (mapped != MAP_FAILED)
            munmap(mapped, length); /* a kernel without MAP_FIXED_NOREPLACE put it elsewhere */
    }
    pthread_mutex_unlock(&heap_lock);
    if (block == NULL)
        return NULL;
    *(size_t *)block = length;
    return block + HEADER;
}

/* operator delete: releases what new mapped. */
void delete(void *p)
{
    if (p != NULL) {
        char *block = (char *)p - HEADER;
        munmap(block, *(size_t *)block);
    }
}

/* A _Container_base0 tracks no iterators: there is nothing to orphan. */
void container_Orphan_all(void *container)
{
}

/* std::exception's destructor: frees the message (pointer at 4) when the flag byte at 8 says it owns it. */
void std_exception_std_exception_destructor(char *exception)
{
    if (exception[8]) {
        delete((void *)(intptr_t) * (int32_t *)(exception + 4));
        exception[8] = 0;
    }
    *(int32_t *)(exception + 4) = 0;
}
